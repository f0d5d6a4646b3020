/*
 * Reloads the current ranged weapon. Each planning pass finds the first projectile info for the
 * current weapon in memory and offers the action only if one exists. TryActivate then posts a
 * reload command with that projectile on the blackboard. Subclasses can read the found info
 * through cWeaponProjInfo.
 */
using Assets.IntenseTPS.Scripts.AI.AIBbDatas;
using Assets.IntenseTPS.Scripts.AI.AIMemInfos;
using Assets.IntenseTPS.Scripts.Controllers.Humanoid.Gear.Weapon.RangedWeapons;
using System.Linq;
using UnityEngine;

namespace Assets.IntenseTPS.Scripts.AI.AIActions
{
    public class AIActionReloadWeapon : AIAction
    {
        [SerializeField]
        private float cost = 1f;

        protected AIMemInfoCurrentRangedWeaponProjectile cWeaponProjInfo { get; private set; }
        protected override float Cost => cost;

        public override void OnAIStart()
        {
            preConditions.Add(AIWorldKeys.haveWeapon, true);
            preConditions.Add(AIWorldKeys.weaponArmed, true);
            preConditions.Add(AIWorldKeys.haveAmmo, true);

            postEffects.Add(AIWorldKeys.weaponLoaded, true);

            FinishType = AIActionFinishType.StateOnly;
        }

        public override bool ReCalculatePreConditionsCostCanBeAddedToPlan()
        {
            // The info is searched for again on every pass, and TryActivate uses the result of the
            // latest pass.
            cWeaponProjInfo = ai.Memory.Items.OfType<AIMemInfoCurrentRangedWeaponProjectile>().FirstOrDefault();

            if (cWeaponProjInfo != null)
                return true;

            return false;
        }

        public override bool TryActivate(object cache)
        {
            if (cWeaponProjInfo != null)
            {
                // The command lasts only briefly on the blackboard, so activation only issues the
                // request, while the StateOnly finish type governs completion.
                ai.Blackboard.Add(new AIBbDataWeaponCommand(new GearCommandReloadWeapon(int.MaxValue, cWeaponProjInfo.Projectile)), BlackboardDataSurviveTime.Quick);
                return true;
            }

            return false;
        }
    }
}
