using Assets.IntenseTPS.Scripts.AI.AIActions;
using Assets.IntenseTPS.Scripts.AI.AIGoals;
using System.Collections.Generic;
using System.Linq;

namespace Assets.IntenseTPS.Scripts.AI
{
    /// <summary>
    /// Finds the cheapest chain of actions for the first goal, in the brain's current goal order,
    /// that is applicable, not already met and reachable. The search runs backwards from the goal
    /// states: an action is tried when its post effects satisfy a condition that the world state
    /// does not hold and contradict none of the others, and its pre-conditions join what is still
    /// needed. A chain is complete when the world state holds everything still needed. Each action
    /// is used at most once in a chain.
    /// </summary>
    public class AIPlanner
    {
        private class SearchNode
        {
            public AIWorldState Need { get; private set; }
            public AIAction Action { get; private set; }
            public object Cache { get; private set; }
            /// <summary>
            /// The node that runs after this one; null for the goal.
            /// </summary>
            public SearchNode Next { get; private set; }
            public float Cost { get; private set; }

            public SearchNode(AIWorldState _need, AIAction _action, object _cache, SearchNode _next, float _cost)
            {
                Need = _need;
                Action = _action;
                Cache = _cache;
                Next = _next;
                Cost = _cost;
            }

            public bool Uses(AIAction action)
            {
                for (SearchNode node = this; node != null; node = node.Next)
                {
                    if (node.Action == action)
                        return true;
                }
                return false;
            }
        }

        private AIBrain brain;
        private List<AIAction> actions;

        /// <summary>
        /// Goals are read from the brain on each GetPlan, because the brain replaces its goal list
        /// when it sorts it.
        /// </summary>
        public AIPlanner(AIBrain _brain, List<AIAction> _actions, List<AIGoal> _goals)
        {
            brain = _brain;
            actions = _actions;
        }

        /// <summary>
        /// Returns the plan in execution order, or null with a null goal when no goal can be
        /// planned. Every action is asked once per call whether it can be planned, which also
        /// lets it set its pre-conditions and cost.
        /// </summary>
        public Queue<RunTimePlanNode> GetPlan(AIWorldState current, out AIGoal goal)
        {
            List<AIAction> usableActions = actions.Where(x => x.ReCalculatePreConditionsCostCanBeAddedToPlan()).ToList();

            foreach (var aiGoal in brain.Goals)
            {
                if (!aiGoal.IsApplicapable() || IsHeld(aiGoal.goalStates, current))
                    continue;

                Queue<RunTimePlanNode> plan = FindCheapestPlan(aiGoal.goalStates, current, usableActions);
                if (plan != null)
                {
                    goal = aiGoal;
                    return plan;
                }
            }

            goal = null;
            return null;
        }

        private Queue<RunTimePlanNode> FindCheapestPlan(AIWorldState goalStates, AIWorldState current, List<AIAction> usableActions)
        {
            List<SearchNode> open = new List<SearchNode>();
            open.Add(new SearchNode(Copy(goalStates), null, null, null, 0));

            while (open.Count > 0)
            {
                // The cheapest open node; the earliest one wins ties.
                SearchNode node = open[0];
                foreach (var item in open)
                {
                    if (item.Cost < node.Cost)
                        node = item;
                }
                open.Remove(node);

                if (node.Action != null && IsHeld(node.Need, current))
                    return ToPlan(node);

                foreach (var action in usableActions)
                {
                    if (node.Uses(action))
                        continue;

                    SearchNode before = Regress(node, action, current);
                    if (before != null)
                        open.Add(before);
                }
            }

            return null;
        }

        /// <summary>
        /// What must hold before the action for the node's needs to hold after it, or null when
        /// the action does not help or contradicts them.
        /// </summary>
        private SearchNode Regress(SearchNode node, AIAction action, AIWorldState current)
        {
            bool helps = false;
            foreach (var condition in node.Need.conditions)
            {
                if (!action.postEffects.ContainsKey(condition.Key))
                    continue;

                if (!action.CanSatisfyConditionWithThisActionsPostEffects(condition))
                    return null;

                if (!current.CompareKey(condition.Key, condition.Value))
                    helps = true;
            }

            if (!helps)
                return null;

            AIWorldState need = Copy(node.Need);
            object cache;
            action.RemoveSatisfiedConditions(need, out cache);

            foreach (var preCondition in action.preConditions.conditions)
            {
                if (need.ContainsKey(preCondition.Key) && !need.CompareKey(preCondition.Key, preCondition.Value))
                    return null;

                need.SetOrAddKey(preCondition.Key, preCondition.Value);
            }

            return new SearchNode(need, action, cache, node, node.Cost + action.PlanCost);
        }

        private static Queue<RunTimePlanNode> ToPlan(SearchNode first)
        {
            Queue<RunTimePlanNode> plan = new Queue<RunTimePlanNode>();
            for (SearchNode node = first; node.Action != null; node = node.Next)
                plan.Enqueue(new RunTimePlanNode(node.Action, node.Cache));
            return plan;
        }

        private static bool IsHeld(AIWorldState states, AIWorldState current)
        {
            foreach (var item in states.conditions)
            {
                if (!current.CompareKey(item.Key, item.Value))
                    return false;
            }
            return true;
        }

        private static AIWorldState Copy(AIWorldState state)
        {
            AIWorldState copy = new AIWorldState();
            AIWorldState.OverrideCombine(state, copy);
            return copy;
        }
    }
}
