/*
 * Walks the patrol route with the highest overall value in memory by placing the next patrol point
 * in the AtPos precondition, so a movement action takes the agent there. Sequenced routes visit
 * their valid points in order. Random routes pick any valid point except the last one chosen.
 * Routes with fewer than two points are never offered.
 */
using Assets.IntenseTPS.Scripts.AI.AIMemInfos;
using System.Linq;
using UnityEngine;

namespace Assets.IntenseTPS.Scripts.AI.AIActions
{
    public class AIActionPatrol : AIAction
    {
        [SerializeField]
        private Vector2 randomCostInBetween = new Vector2(1, 2);
        private float _randomCost = 1f;

        protected override float Cost => _randomCost;

        private AIMemInfoPatrolRoute patrolRouteInfo;

        /// <summary>
        /// cIndex is the committed position in the sequence. cIndexL is the lookahead that planning
        /// advances, and TryActivate copies it into cIndex, so repeated planning passes without an
        /// activation do not skip points.
        /// </summary>
        private int cIndex;
        private AIMemInfoPatrolPosition lastPos;
        private int cIndexL;

        public override void OnAIStart()
        {
            AutoApplyPostEffects = false;

            preConditions.Add(AIWorldKeys.AtPos, null);

            postEffects.Add(AIWorldKeys.isIdle, true);

            FinishType = AIActionFinishType.ActionOnly;
        }

        public override bool TryActivate(object cache)
        {
            cIndex = cIndexL;
            return true;
        }

        public override bool ReCalculatePreConditionsCostCanBeAddedToPlan()
        {
            if (patrolRouteInfo == null)
                patrolRouteInfo = ai.Memory.GetHighestOverall<AIMemInfoPatrolRoute>();

            if (patrolRouteInfo == null || patrolRouteInfo.PatrolPositions.Count() <= 1)
                return false;

            var candidates = patrolRouteInfo.PatrolPositions.Where(x => x.IsValid);

            if (patrolRouteInfo.PatrolType == Other.PatrolType.Random)
                candidates = candidates.Where(x => x != lastPos);

            var candidateCount = candidates.Count();
            if (candidateCount > 0)
            {
                cIndexL = cIndex;
                // Wrap example: with 3 candidates and cIndex at 3, index 0 is chosen and cIndexL
                // becomes 1.
                cIndexL = (cIndexL >= candidateCount) ? 0 : cIndexL;

                // lastPos records the chosen point, and Random routes exclude it on the next pass.
                preConditions.SetKey(AIWorldKeys.AtPos,
                    lastPos =
                    candidates.ElementAt((patrolRouteInfo.PatrolType == Other.PatrolType.Sequenced) ?
                        cIndexL++ : Random.Range(0, candidateCount)));

                _randomCost = Random.Range(randomCostInBetween.x, randomCostInBetween.y);
                return true;
            }

            return false;
        }
    }
}
