/*
 * Fires from cover using the cover chosen on the blackboard and the timers of the base fire
 * action. Each activation posts an aim command with the cover's blind aim type plus a fire
 * command. OnUpdate first runs down the wait, then the burst time, and then calls Activate again
 * while activationLeft is still above zero. The action is offered only while the cover is valid,
 * and it stays valid only while the enemy, the cover and a loaded weapon all hold.
 */
using Assets.IntenseTPS.Scripts.AI.AIBbDatas;
using Assets.IntenseTPS.Scripts.AI.AIMemInfos;
using Assets.IntenseTPS.Scripts.Controllers.Humanoid.Gear.Weapon;
using Assets.IntenseTPS.Scripts.Controllers.Humanoid.Gear.Weapon.RangedWeapons;
using UnityEngine;

namespace Assets.IntenseTPS.Scripts.AI.AIActions
{
    public class AIActionPeekFireFromCover : AIActionFire
    {
        protected AIMemInfoCoverPosition currentCoverInfo;

        public override void OnAIStart()
        {
            base.OnAIStart();

            // SetOrAddKey overwrites values the base fire action may already have set for these
            // keys.
            preConditions.SetOrAddKey(AIWorldKeys.isInCover, true);
            preConditions.Add(AIWorldKeys.haveCover, true);
            preConditions.SetOrAddKey(AIWorldKeys.aiAimType, AIAimType.NotAiming);

            FinishType = AIActionFinishType.Both;
        }

        public override void OnUpdate()
        {
            if (_waitTimer > 0)
                _waitTimer -= Time.deltaTime;
            else if (_timeLeft > 0)
                _timeLeft -= Time.deltaTime;
            else if (activationLeft > 0)
                Activate();

            // This runs after the branch above, so it fires every frame in which the wait timer is
            // below zero, whichever branch ran.
            if (_waitTimer < 0)
                ai.Blackboard.Add(new AIBbDataWeaponCommand(new GearCommandFireWeapon()), BlackboardDataSurviveTime.Quick);
        }

        protected override void Activate()
        {
            base.Activate();

            // Needs currentCoverInfo, which TryActivate reads before calling base.TryActivate.
            ai.Blackboard.Add(new AIBbDataWeaponCommand(new GearCommandAimWeapon(currentCoverInfo.BlindAimType)), BlackboardDataSurviveTime.Quick);
            ai.Blackboard.Add(new AIBbDataWeaponCommand(new GearCommandFireWeapon()), BlackboardDataSurviveTime.Quick);
        }

        public override bool TryActivate(object cache)
        {
            var data = ai.Blackboard.GetBBData<AIBbDataCurrentActionCover>();
            currentCoverInfo = (data != null && data.CoverInfo != null) ? data.CoverInfo : null;

            if (base.TryActivate(cache) && currentCoverInfo != null && currentCoverInfo.IsValid)
                return true;
            return false;
        }

        public override bool ReCalculatePreConditionsCostCanBeAddedToPlan()
        {
            if (ai.WorldState.CompareKey(AIWorldKeys.isCoverValid, true))
                return base.ReCalculatePreConditionsCostCanBeAddedToPlan();

            return false;
        }

        public override bool IsStillValid()
        {
            if (_enemyInfo != null && _enemyInfo.IsValid && currentCoverInfo != null &&
                ai.WorldState.CompareKey(AIWorldKeys.isCoverValid, true) && ai.WorldState.CompareKey(AIWorldKeys.weaponLoaded, true))
                return true;
            return false;
        }

        /// <summary>
        /// Deactivation runs the same cleanup as a successful finish.
        /// </summary>
        public override void OnActionDeactivated()
        {
            OnActionFinishedSuccessfully();
        }
    }
}
