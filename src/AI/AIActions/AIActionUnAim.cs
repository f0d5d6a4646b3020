/*
 * Lowers the armed weapon: it needs a weapon that is held and armed, and it leaves the AI not
 * aiming.
 */
using Assets.IntenseTPS.Scripts.AI.AIBbDatas;
using Assets.IntenseTPS.Scripts.Controllers.Humanoid.Gear.Weapon.RangedWeapons;

namespace Assets.IntenseTPS.Scripts.AI.AIActions
{
    public class AIActionUnAim: AIAction
    {
        public override void OnAIStart()
        {
            FinishType = AIActionFinishType.StateOnly;

            preConditions.Add(AIWorldKeys.weaponArmed, true);
           preConditions.Add(AIWorldKeys.haveWeapon, true);
           
            postEffects.Add(AIWorldKeys.aiAimType, AIAimType.NotAiming);

        }

        public override bool TryActivate(object cache)
        {
            // The unaim is only requested here, as a blackboard weapon command for the gear code;
            // the action counts as activated at once.
            ai.Blackboard.Add(new AIBbDataWeaponCommand(new GearCommandUnAimWeapon()),
                BlackboardDataSurviveTime.Quick);
            return true;
        }
        
      
    }
}
