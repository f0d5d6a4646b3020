using Assets.IntenseTPS.Scripts.AI.AIActions;

namespace Assets.IntenseTPS.Scripts.AI
{
    /// <summary>
    /// One step of a plan: the action and what the planner cached for it (for AIActionGoTo, the
    /// position info that the next action must be at).
    /// </summary>
    public class RunTimePlanNode
    {
        public AIAction Action { get; private set; }
        public object Cache { get; private set; }
        public bool IsActivated { get; set; }

        public RunTimePlanNode(AIAction _action, object _cache)
        {
            Action = _action;
            Cache = _cache;
        }

        public override string ToString()
        {
            return Cache != null ? Action + " | " + Cache : Action.ToString();
        }
    }
}
