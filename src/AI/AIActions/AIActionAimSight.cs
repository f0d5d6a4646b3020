/*
 * Aim action that can only be planned while the agent is out of cover, and that posts a sight-aim
 * weapon command to the blackboard when it is activated.
 */
using Assets.IntenseTPS.Scripts.AI.AIBbDatas;
using Assets.IntenseTPS.Scripts.Controllers.Humanoid.Gear.Weapon.RangedWeapons;
using UnityEngine;

namespace Assets.IntenseTPS.Scripts.AI.AIActions
{
    public class AIActionAimSight : AIActionAimWeapon
    {
        [SerializeField]
        private float cost = 1f;
        protected override float Cost => cost;

        public override void OnAIStart()
        {
            base.OnAIStart();

            preConditions.Add(AIWorldKeys.isInCover, false);
            postEffects.SetOrAddKey(AIWorldKeys.aiAimType, AIAimType.Normal);
        }

        public override bool TryActivate(object cache)
        {
            // The command lives for a Quick span; the weapon director forwards it to the active
            // gear, and activation always succeeds.
            ai.Blackboard.Add(new AIBbDataWeaponCommand(new GearCommandAimWeapon(AimType.SIGHT)), BlackboardDataSurviveTime.Quick);
            return true;
        }
    }
}
