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

            var temp = patrolRouteInfo.PatrolPositions.Where(x => x.IsValid);

            if (patrolRouteInfo.PatrolType == Other.PatrolType.Random)
                temp = temp.Where(x => x != lastPos);

            var tempCache = temp.Count();
            if (tempCache > 0)
            {
                cIndexL = cIndex;
                cIndexL = (cIndexL >= tempCache) ? 0 : cIndexL;

                preConditions.SetKey(AIWorldKeys.AtPos,
                    lastPos =
                    temp.ElementAt((patrolRouteInfo.PatrolType == Other.PatrolType.Sequenced) ?
                        cIndexL++ : Random.Range(0, tempCache)));

                _randomCost = Random.Range(randomCostInBetween.x, randomCostInBetween.y);
                return true;
            }

            return false;
        }
    }
}
