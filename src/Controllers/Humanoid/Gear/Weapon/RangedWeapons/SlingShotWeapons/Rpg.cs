/*
 * Rocket launcher that refuses blind-up aiming and otherwise follows SlingShotWeaponBase.
 */
using Assets.IntenseTPS.Scripts.Controllers.Humanoid.Gear.Weapon.RangedWeapons.RaycastWeapons;

namespace Assets.IntenseTPS.Scripts.Controllers.Humanoid.Gear.Weapon.RangedWeapons.SlingShotWeapons
{
    public class Rpg : SlingShotWeaponBase
    {
        public override bool CanProcessCommand(GearCommandAimWeapon command)
        {
            // Only BLINDUP is blocked; every other aim type goes to the base rules.
            if (command.AimType == AimType.BLINDUP)
            {
                return false;
            }
            return base.CanProcessCommand(command);
        }
    }
}
