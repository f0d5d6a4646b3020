/*
 * Makes the go-to move require normal aiming, and offers it to the planner only while world state
 * reports a predicted position; in all other ways it behaves like the base move.
 */
using UnityEngine;
using Assets.IntenseTPS.Scripts.Controllers.Humanoid.Gear.Weapon;
using Assets.IntenseTPS.Scripts.AI.AIBbDatas;
using Assets.IntenseTPS.Scripts.AI.AIMemInfos;

namespace Assets.IntenseTPS.Scripts.AI.AIActions
{
    public class AIActionGoToAimingSightToPredict : AIActionGoTo
    {
        public override void OnAIStart()
        {
            base.OnAIStart();
            // SetOrAddKey overwrites the NotAiming value added by the base class.
            preConditions.SetOrAddKey(AIWorldKeys.aiAimType, AIAimType.Normal);
        }

        public override bool ReCalculatePreConditionsCostCanBeAddedToPlan()
        {
            if (ai.WorldState.CompareKey(AIWorldKeys.havePredictPos, true))
                return base.ReCalculatePreConditionsCostCanBeAddedToPlan();

            return false;
        }
    }
}
