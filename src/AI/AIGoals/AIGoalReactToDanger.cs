/*
 * Goal of reacting to danger. It applies while the world state's haveDangerType is anything but
 * NoDanger and wants it back at NoDanger. Its priority scales with the confidence of the danger
 * currently selected on the blackboard.
 */
using Assets.IntenseTPS.Scripts.AI.AIBbDatas;
using Assets.IntenseTPS.Scripts.AI.AIMemInfos;
using UnityEngine;

namespace Assets.IntenseTPS.Scripts.AI.AIGoals
{
    public class AIGoalReactToDanger : AIGoal
    {
        [SerializeField] public Vector2 priorityRange = new Vector2(2, 5);
        /// <summary>
        /// Holds 10 until CalculatePriority first runs, which is above the default range's top of
        /// 5.
        /// </summary>
        private float priority = 10f;

        public override float Priority
        {
            get
            {
                return priority;
            }
        }

        public override void OnAIStart()
        {
            goalStates.Add(AIWorldKeys.haveDangerType, AIDangerType.NoDanger);
        }

        public override bool IsApplicapable()
        {
            return !ai.WorldState.CompareKey(AIWorldKeys.haveDangerType, AIDangerType.NoDanger);
        }

        public override void CalculatePriority()
        {
            var dBbData = ai.Blackboard.GetBBData<AIBbDataSelectedMemInfo<AIMemInfoDanger>>();
            var dangerInfo = dBbData?.SelectedMemInfo;
            if (dangerInfo != null)
            {
                // Confidence is mapped from 0 to MaxLevel onto priorityRange, clamped. With the
                // default (2, 5), confidence 0 gives 2, half of MaxLevel gives 3.5, and MaxLevel
                // or more gives 5.
                priority = Mathf.Lerp(priorityRange.x, priorityRange.y, Mathf.InverseLerp(0, dangerInfo.MaxLevel, dangerInfo.Confidence));
            }
            else
            {
                // With no selected danger the priority takes the top of the range.
                priority = priorityRange.y;
            }
        }
    }
}
