/*
 * Blind fire from cover, driven by the burst timers and the burst counter inherited through its
 * base class. Each frame one counter runs down. Once the wait drops below zero, the action first
 * asks the gear for the cover's blind aim type, then posts a fire command every frame after the
 * world state reports CoverBlind aim. It is only offered when the remembered current ranged weapon
 * is not a slingshot.
 */
using Assets.IntenseTPS.Scripts.AI.AIBbDatas;
using Assets.IntenseTPS.Scripts.AI.AIMemInfos;
using Assets.IntenseTPS.Scripts.Controllers.Humanoid.Gear.Weapon.RangedWeapons;
using Assets.IntenseTPS.Scripts.Controllers.Humanoid.Gear.Weapon.RangedWeapons.SlingShotWeapons;
using System.Linq;
using UnityEngine;

namespace Assets.IntenseTPS.Scripts.AI.AIActions
{
    public class AIActionBlindFireFromCover : AIActionPeekFireFromCover
    {
        public override void OnAIStart()
        {
            base.OnAIStart();
        }

        public override void OnUpdate()
        {
            // Only one counter advances per frame: first the wait, then the firing time, then the
            // start of the next burst.
            if (_waitTimer > 0f)
                _waitTimer -= Time.deltaTime;
            else if (_timeLeft > 0f)
                _timeLeft -= Time.deltaTime;
            else if (activationLeft > 0)
                Activate();

            // Activate sets the wait positive again, so commands pause until that new wait has run
            // out.
            if (_waitTimer < 0f)
            {
                if (!ai.WorldState.CompareKey(AIWorldKeys.aiAimType, AIAimType.CoverBlind))
                    ai.Blackboard.Add(new AIBbDataWeaponCommand(new GearCommandAimWeapon(currentCoverInfo.BlindAimType)), BlackboardDataSurviveTime.Quick);
                else
                    ai.Blackboard.Add(new AIBbDataWeaponCommand(new GearCommandFireWeapon()), BlackboardDataSurviveTime.Quick);
            }
        }

        public override bool ReCalculatePreConditionsCostCanBeAddedToPlan()
        {
            if (base.ReCalculatePreConditionsCostCanBeAddedToPlan())
            {
                AIMemInfoCurrentRangedWeapon weapon = ai.Memory.Items.OfType<AIMemInfoCurrentRangedWeapon>().FirstOrDefault();
                // A missing weapon memory, a weapon without a GameObject, or one that has a
                // SlingShotWeaponBase component each rule the action out.
                return weapon != null && weapon.RangedWeaponGo != null && !weapon.RangedWeaponGo.GetComponent<SlingShotWeaponBase>();
            }
            return false;
        }
    }
}
