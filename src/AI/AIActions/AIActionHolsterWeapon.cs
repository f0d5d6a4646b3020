/*
 * Holsters an armed weapon by posting a holster command on the blackboard. The planner sees
 * weaponArmed becoming false, and activation always succeeds.
 */
using Assets.IntenseTPS.Scripts.Controllers.Humanoid.Gear.Weapon;
using Assets.IntenseTPS.Scripts.AI.AIBbDatas;

namespace Assets.IntenseTPS.Scripts.AI.AIActions
{
    public class AIActionHolsterWeapon : AIAction
    {
        public override void OnAIStart()
        {
            preConditions.Add(AIWorldKeys.haveWeapon, true);
            preConditions.Add(AIWorldKeys.weaponArmed, true);

            postEffects.Add(AIWorldKeys.weaponArmed, false);

            FinishType = AIActionFinishType.StateOnly;
        }

        public override bool TryActivate(object cache)
        {
            // Quick survival keeps the command on the blackboard only briefly.
            ai.Blackboard.Add(new AIBbDataWeaponCommand(new GearCommandHolsterWeapon()), BlackboardDataSurviveTime.Quick);

            return true;
        }
    }
}
