/*
 * Base for planner actions: each action holds its preconditions and post effects as world states,
 * a cost kept above a small positive floor, and lifecycle hooks that subclasses override.
 * SetReferences must run before OnAIStart, because it creates the empty preConditions and
 * postEffects that OnAIStart fills. The default Satisfy and RemoveSatisfiedConditions let the
 * planner work backwards from a goal using only the post effects.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using UnityEngine;

namespace Assets.IntenseTPS.Scripts.AI.AIActions
{
    public abstract class AIAction : ScriptableObject
    {
        protected AIBrain ai { get; private set; }

        public AIActionFinishType FinishType { get; protected set; }

        public bool AutoApplyPostEffects { get; protected set; }

        protected virtual float Cost => 1;
        /// <summary>
        /// Kept above zero so a plan step never costs nothing or less: a Cost of 0 or -3 gives
        /// 0.0001, while a Cost of 2 stays 2.
        /// </summary>
        public float PlanCost => Mathf.Max(Cost, 0.0001f);

        [NonSerialized]
        public float LastActivatedAt;

        public virtual bool CanSatisfyConditionWithThisActionsPostEffects(KeyValuePair<string, object> _condition)
        {
            return postEffects.conditions[_condition.Key].Equals(_condition.Value);
        }

        public AIWorldState preConditions { get; private set; }

        public AIWorldState postEffects { get; private set; }

        public void SetReferences(AIBrain ai)
        {
            this.ai = ai;
            // Calling this again replaces both world states, which drops any conditions added
            // earlier.
            preConditions = new AIWorldState();
            postEffects = new AIWorldState();
        }

        public virtual void OnAIStart() { }

        public virtual bool IsStillValid() { return true; }

        public virtual void OnUpdate() { }

        public virtual bool HasFinished() { return true; }

        public virtual bool ReCalculatePreConditionsCostCanBeAddedToPlan() => true;

        /// <summary>
        /// Writes this action's post effects into <paramref name="modWorldState"/> so the planner can see what else is needed to satisfy <paramref name="_need2Satisfy"/>.
        /// </summary>
        public virtual bool Satisfy(ReadOnlyCollection<KeyValuePair<string, object>> _need2Satisfy, out object cachedInfo, AIWorldState modWorldState)
        {
            cachedInfo = null;
            // Keys already in modWorldState are overwritten with this action's values; cachedInfo
            // stays null and the base version always returns true.
            foreach (var item in postEffects.conditions)
                modWorldState.conditions[item.Key] = item.Value;
            return true;
        }

        /// <summary>
        /// Removes the conditions this action's post effects already satisfy.
        /// </summary>
        public virtual void RemoveSatisfiedConditions(AIWorldState worldStateNeed2Satisfy, out object cache)
        {
            cache = null;
            foreach (var item in postEffects.conditions)
            {
                // A key is removed only when the needed value equals this action's effect: a need
                // of isInCover=true is removed by an effect of isInCover=true, but a need of false
                // stays.
                if (worldStateNeed2Satisfy.ContainsKey(item.Key) && item.Value.Equals(worldStateNeed2Satisfy.conditions[item.Key]))
                    worldStateNeed2Satisfy.RemoveKeyIfExists(item.Key);
            }
        }

        public virtual bool TryActivate(object cache) { return true; }

        public virtual void OnActionFinishedSuccessfully() { }

        public virtual void OnActionDeactivated() { }

        public virtual bool IsInterruptable() => true;

        public override string ToString()
        {
            return GetType().Name;
        }
    }
}
