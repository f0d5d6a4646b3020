/*
 * Keeps the agent hidden in cover for a random time in response to suppression. Planning offers
 * the action only when applicapableAfterTime has passed since the last activation, a suppression
 * danger is remembered and the cover is valid, and it then draws a random cost. TryActivate sets a
 * random hide time that HasFinished counts down. On success the remembered danger level is set to
 * 0, to match the NoDanger post effect.
 */
using Assets.IntenseTPS.Scripts.AI.AIBbDatas;
using Assets.IntenseTPS.Scripts.AI.AIMemInfos;
using System.Linq;
using UnityEngine;

namespace Assets.IntenseTPS.Scripts.AI.AIActions
{
    public class AIActionHideInCover : AIAction
    {
        [SerializeField]
        private Vector2 randCost = new Vector2(2, 5);
        private float cost = 1f;

        protected override float Cost => cost;

        [SerializeField]
        private float applicapableAfterTime = 10f;
        [SerializeField]
        private Vector2 randHideTime = new Vector2(2, 4);

        private float _timeLeft;

        private AIMemInfoDanger _staticSupressDangerInfo;

        public override void OnAIStart()
        {
            preConditions.Add(AIWorldKeys.haveDangerType, AIDangerType.Supressed);

            preConditions.Add(AIWorldKeys.isInCover, true);
            preConditions.Add(AIWorldKeys.haveCover, true);

            postEffects.Add(AIWorldKeys.haveDangerType, AIDangerType.NoDanger);

            FinishType = AIActionFinishType.Both;
        }

        public override bool HasFinished()
        {
            // Each call subtracts the frame's deltaTime, so the countdown follows real time only
            // when it is polled once per frame.
            _timeLeft -= Time.deltaTime;

            return _timeLeft < 0;
        }

        public override void OnActionFinishedSuccessfully()
        {
            if (_staticSupressDangerInfo != null)
                _staticSupressDangerInfo.DangerLevel = 0;
        }

        public override bool IsStillValid()
        {
            return (ai.WorldState.CompareKey(AIWorldKeys.haveDangerType, AIDangerType.Supressed)
                && ai.WorldState.CompareKey(AIWorldKeys.isCoverValid, true));
        }

        public override bool ReCalculatePreConditionsCostCanBeAddedToPlan()
        {
            // Example: with the default of 10, an action activated at t=30 cannot be planned again
            // until t=40.
            if (Time.time - LastActivatedAt < applicapableAfterTime)
                return false;

            // After the danger info is first found it is cached and not searched for again.
            if (_staticSupressDangerInfo == null)
                _staticSupressDangerInfo = ai.Memory.Items.OfType<AIMemInfoDanger>()
                    .Where(x => x.DangerType == AIDangerType.Supressed).FirstOrDefault();

            if (_staticSupressDangerInfo != null && ai.WorldState.CompareKey(AIWorldKeys.isCoverValid, true))
            {
                cost = Random.Range(randCost.x, randCost.y);
                return true;
            }

            return false;
        }

        public override bool TryActivate(object cache)
        {
            _timeLeft = Random.Range(randHideTime.x, randHideTime.y);

            return true;
        }
    }
}
