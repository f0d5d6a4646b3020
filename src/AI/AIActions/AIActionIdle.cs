/*
 * Lets the agent idle for a random boredom time. Each planning pass raises the cost while the last
 * idle ended less than one boredom period ago, which pushes the planner toward other actions. Post
 * effects are not applied automatically.
 */
using UnityEngine;

namespace Assets.IntenseTPS.Scripts.AI.AIActions
{
    public class AIActionIdle : AIAction
    {
        [SerializeField]
        private float cost = 1f;
        [SerializeField]
        private Vector2 boredAfterRandTime = new Vector2(4, 7);
        [SerializeField]
        private float actionCostAfterBored = 10f;

        protected override float Cost => cost;

        private float lastIdleTime = float.NegativeInfinity;
        private float _boredomTimer;

        private float _defaultCost;

        private float startTime;

        public override void OnAIStart()
        {
            AutoApplyPostEffects = false;

            FinishType = AIActionFinishType.ActionOnly;

            preConditions.Add(AIWorldKeys.isInCover, false);
            preConditions.Add(AIWorldKeys.aiAimType, AIAimType.NotAiming);

            postEffects.Add(AIWorldKeys.isIdle, true);

            // Saves the serialized cost before any planning pass overwrites the cost field.
            _defaultCost = Cost;
        }

        public override bool TryActivate(object cache)
        {
            _boredomTimer = Random.Range(boredAfterRandTime.x, boredAfterRandTime.y);

            startTime = Time.time;

            return true;
        }

        public override bool HasFinished()
        {
            return (Time.time - startTime) > _boredomTimer;
        }

        public override void OnActionFinishedSuccessfully()
        {
            lastIdleTime = Time.time;
        }

        public override bool ReCalculatePreConditionsCostCanBeAddedToPlan()
        {
            // Example: with a boredom time of 5 and the last idle ending at t=20, the cost is 10
            // at t=23 and the default at t=26. Before the first idle, lastIdleTime is negative
            // infinity, so the default cost applies.
            cost = Time.time - lastIdleTime < _boredomTimer ? actionCostAfterBored : _defaultCost;
            return true;
        }
    }
}
