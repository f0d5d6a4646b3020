/*
 * Goal of killing the current target. It applies only while the world state has haveTarget true,
 * and its priority is a fixed serialized value.
 */
using UnityEngine;

namespace Assets.IntenseTPS.Scripts.AI.AIGoals
{
    public class AIGoalKillTarget : AIGoal
    {
        [SerializeField] private float priority = 1f;

        public override float Priority
        {
            get
            {
                return priority;
            }
        }

        public override bool IsApplicapable()
        {
            return ai.WorldState.CompareKey(AIWorldKeys.haveTarget, true);
        }

        public override void OnAIStart()
        {
            // The desired world state is killTarget set to true.
            goalStates.Add(AIWorldKeys.killTarget, true);
        }
    }
}
