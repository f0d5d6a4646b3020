/*
 * Provides the generic movement step that can satisfy any AtPos condition another action asks for.
 * During backward planning, CanSatisfyConditionWithThisActionsPostEffects claims AtPos. Satisfy
 * copies the requested position into the modified world state and into this action's post effects,
 * and returns it as the cache. RemoveSatisfiedConditions removes AtPos from the needed state and
 * returns its value as the cache. TryActivate later receives that cache and posts a short-lived
 * go-to-position request on the blackboard. The action stays valid while the path is valid and the
 * target info stays valid.
 */
using Assets.IntenseTPS.Scripts.AI.AIBbDatas;
using Assets.IntenseTPS.Scripts.AI.AIMemInfos;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using UnityEngine;

namespace Assets.IntenseTPS.Scripts.AI.AIActions
{
    public class AIActionGoTo : AIAction
    {
        [SerializeField]
        private Vector2 randCost = new Vector2(1, 5);
        private float costRand;

        private AIMemInfoGoToPosition memInfoValidCheck;

        protected override float Cost => costRand;

        public override void OnAIStart()
        {
            preConditions.Add(AIWorldKeys.aiAimType, AIAimType.NotAiming);
            preConditions.Add(AIWorldKeys.isInCover, false);

            // The null value is a placeholder that Satisfy overwrites with the concrete position
            // requested.
            postEffects.Add(AIWorldKeys.AtPos, null);

            FinishType = AIActionFinishType.StateOnly;
        }
        
        public override bool TryActivate(object cache)
        {
            if(cache == null)
            {
                Debug.Log("Something went wrong");
                return false;
            }

            // The cache is the AtPos value captured by Satisfy or RemoveSatisfiedConditions, which
            // is the position another action's precondition asked for.
            memInfoValidCheck = cache as AIMemInfoGoToPosition;

            if (!memInfoValidCheck.IsValid)
                return false;

            // The request carries the memory info itself, together with the speed type, position
            // and auto-break flag read from it.
            ai.Blackboard.Add(
                new AIBBDGoToPosition(
                    memInfoValidCheck, 
                    memInfoValidCheck.SpeedType, 
                    memInfoValidCheck.Position, 
                    memInfoValidCheck.UseAutoBreak),
                BlackboardDataSurviveTime.Quick);
            return true;
        }

        public override bool Satisfy(ReadOnlyCollection<KeyValuePair<string, object>> _need2Satisfy, out object cachedInfo, AIWorldState modWorldState)
        {
            // Only the first AtPos entry is used and other keys are ignored. If there is no AtPos
            // entry, the method falls through, returns null as the cache and reports false.
            foreach (var item in _need2Satisfy)
            {
                if(item.Key == AIWorldKeys.AtPos)
                {
                    cachedInfo = item.Value;
                    modWorldState.conditions[AIWorldKeys.AtPos] = item.Value;

                    // post effects are shared by every plan, so this action reports the AtPos
                    // value from the most recent Satisfy call.
                    postEffects.SetKey(AIWorldKeys.AtPos, item.Value);

                    return true;
                }
            }

            cachedInfo = null;
            Debug.Log("Something went wrong");
            return false;
        }

        public override void RemoveSatisfiedConditions(AIWorldState worldStateNeed2Satisfy, out object cache)
        {
            if (worldStateNeed2Satisfy.ContainsKey(AIWorldKeys.AtPos))
            {
                cache = worldStateNeed2Satisfy.conditions[AIWorldKeys.AtPos];
                worldStateNeed2Satisfy.RemoveKeyIfExists(AIWorldKeys.AtPos);
            }
            else
                cache = null;
        }

        public override bool ReCalculatePreConditionsCostCanBeAddedToPlan()
        {
            // The cost is redrawn on every planning pass, and the action is always offered.
            costRand = Random.Range(randCost.x, randCost.y);
            return true;
        }

        public override bool CanSatisfyConditionWithThisActionsPostEffects(KeyValuePair<string, object> _condition)
        {
            if (_condition.Key == AIWorldKeys.AtPos)
                return true;
            else
                return base.CanSatisfyConditionWithThisActionsPostEffects(_condition);
        }

        public override bool IsStillValid()
        {
            if (ai.WorldState.CompareKey(AIWorldKeys.isPathValid, true))
            {
                // Before any activation there is no memory info to check, so the path flag alone
                // decides.
                if (memInfoValidCheck == null)
                    return true;

                return memInfoValidCheck.IsValid;
            }

            return false;
        }
    }
}
