/*
 * Draws the weapon by posting a pull-out command on the blackboard. The planner sees weaponArmed
 * becoming true, and activation always succeeds.
 */
using Assets.IntenseTPS.Scripts.AI.AIBbDatas;
using Assets.IntenseTPS.Scripts.Controllers.Humanoid.Gear.Weapon;

namespace Assets.IntenseTPS.Scripts.AI.AIActions
{
    public class AIActionPullOutWeapon : AIAction
    {
        public override void OnAIStart()
        {
            preConditions.Add(AIWorldKeys.haveWeapon, true);
            preConditions.Add(AIWorldKeys.weaponArmed, false);

            postEffects.Add(AIWorldKeys.weaponArmed, true);

            FinishType = AIActionFinishType.StateOnly;
        }

        public override bool TryActivate(object cache)
        {
            // Quick survival keeps the command on the blackboard only briefly.
            ai.Blackboard.Add(new AIBbDataWeaponCommand(new GearCommandPullOutWeapon()), BlackboardDataSurviveTime.Quick);

            return true;
        }
    }
}
