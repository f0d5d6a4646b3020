/*
 * Lets the AI wander by picking a random valid wander position from memory as its AtPos target and
 * rolling a random plan cost. It reports the AI as idle when done.
 */
using System.Linq;
using Assets.IntenseTPS.Scripts.AI.AIMemInfos;
using UnityEngine;

namespace Assets.IntenseTPS.Scripts.AI.AIActions {

    public class AIActionWander : AIAction
    {
        [SerializeField] private Vector2 randomCostInBetween = new Vector2(1f, 2f);

        private float cost = 1f;

        protected override float Cost => cost;

        public override void OnAIStart()
        {
          
            preConditions.Add(AIWorldKeys.AtPos, null);
            postEffects.Add(AIWorldKeys.isIdle,true);
            FinishType = AIActionFinishType.ActionOnly;

        }

        /// <summary>
        /// Last picked target, which is excluded from the next pick so the AI does not choose the
        /// same spot twice in a row.
        /// </summary>
        private AIMemInfoWanderPosition lastPos;
        public override bool ReCalculatePreConditionsCostCanBeAddedToPlan()
        {
            var filtered = ai.Memory.Items.OfType<AIMemInfoWanderPosition>()
                .Where(x => x.IsValid && x!=lastPos);

            // If the only valid position is the last one picked, the count is zero and planning
            // fails.
            var cnt = filtered.Count();
            
            if (cnt > 0)
            {
                preConditions.SetKey(AIWorldKeys.AtPos, lastPos = filtered.ElementAt(UnityEngine.Random.Range(0, cnt)));
                // Cost is rolled between x and y, 1 to 2 by default.
                cost = UnityEngine.Random.Range(randomCostInBetween.x, randomCostInBetween.y);
                
                return true;
            }

            return false;
        }

    }

}
