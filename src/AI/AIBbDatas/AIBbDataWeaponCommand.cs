/*
 * Blackboard entry wrapping a weapon gear command; aim and fire actions post it, and the weapon
 * director forwards it to the active gear and then removes every such entry.
 */
using Assets.IntenseTPS.Scripts.Controllers.Humanoid.Gear;
using Assets.IntenseTPS.Scripts.Controllers.Humanoid.Gear.Weapon;

namespace Assets.IntenseTPS.Scripts.AI.AIBbDatas
{
    public class AIBbDataWeaponCommand : AIBbData
    {
        public IGearCommand Command { get; private set; }

        public AIBbDataWeaponCommand(IGearCommand command)
        {
            Command = command;
        }
    }
}
