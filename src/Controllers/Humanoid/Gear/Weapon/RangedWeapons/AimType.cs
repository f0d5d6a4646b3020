/*
 * Lists the aim modes; NOT_AIMING comes first, so it is the enum's default value.
 */
namespace Assets.IntenseTPS.Scripts.Controllers.Humanoid.Gear.Weapon.RangedWeapons
{
    public enum AimType
    {
        NOT_AIMING,
        HIPFIRE,
        SIGHT,
        BLINDUP
    }
}
