namespace Assets.IntenseTPS.Scripts.AI.Debugging
{
    /// <summary>
    /// What an AIBrainSceneDebugger lists.
    /// </summary>
    public enum DebugType
    {
        ActivePlan,
        GoalOrder,
        Memory,
        WorldState,
        Blackboard
    }
}
