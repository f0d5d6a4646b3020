/*
 * Idle goal whose desired state is isIdle true, with a fixed serialized priority.
 */
using UnityEngine;

namespace Assets.IntenseTPS.Scripts.AI.AIGoals
{
    public class AIGoalRelax : AIGoal
    {
        /// <summary>
        /// Defaults to 100.
        /// </summary>
        [SerializeField] private float priority = 100f;

        public override float Priority
        {
            get
            {
                return priority;
            }
        }

        public override void OnAIStart()
        {
            goalStates.Add(AIWorldKeys.isIdle, true);
        }
    }
}
