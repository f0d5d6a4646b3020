/*
 * Abstract ScriptableObject base for AI goals. SetReferences binds the brain and creates an empty
 * goalStates, which subclasses fill with their desired world state in OnAIStart, and subclasses
 * override applicability and priority.
 */
using UnityEngine;

namespace Assets.IntenseTPS.Scripts.AI.AIGoals
{
    public abstract class AIGoal : ScriptableObject
    {
        protected AIBrain ai { get; private set; }
        public AIWorldState goalStates { get; private set; }

        public void SetReferences(AIBrain ai)
        {
            this.ai = ai;
            // Must run before OnAIStart, since subclasses add to goalStates there.
            goalStates = new AIWorldState();
        }

        public virtual void OnAIStart() { }
        public virtual bool IsApplicapable() { return true; }
        public virtual float Priority { get { return 1f; } }
        public virtual void CalculatePriority() { }

        public override string ToString()
        {
            // Produces text such as "AIGoalRelax | Priority = 100.00".
            return $"{GetType().Name} | Priority = {Priority:0.00}";
        }
    }
}
