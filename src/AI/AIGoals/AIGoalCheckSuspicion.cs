/*
 * Goal of checking a predicted suspicion position. It applies while the world state has
 * havePredictPos true, wants havePredictPos false, and rolls a random priority within
 * priorityRange whenever CalculatePriority runs.
 */
using UnityEngine;

namespace Assets.IntenseTPS.Scripts.AI.AIGoals
{
    public class AIGoalCheckSuspicion : AIGoal
    {
        /// <summary>
        /// With the default range of (10, 10) the roll always gives 10.
        /// </summary>
        [SerializeField] public Vector2 priorityRange = new Vector2(10, 10);
        /// <summary>
        /// Holds 10 until CalculatePriority first runs.
        /// </summary>
        private float priority = 10f;

        public override float Priority
        {
            get
            {
                return priority;
            }
        }

        public override bool IsApplicapable()
        {
            return ai.WorldState.CompareKey(AIWorldKeys.havePredictPos, true);
        }

        public override void CalculatePriority()
        {
            priority = Random.Range(priorityRange.x, priorityRange.y);
        }

        public override void OnAIStart()
        {
            goalStates.Add(AIWorldKeys.havePredictPos, false);
        }
    }
}
