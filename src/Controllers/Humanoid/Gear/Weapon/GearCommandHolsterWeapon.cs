namespace Assets.IntenseTPS.Scripts.Controllers.Humanoid.Gear.Weapon
{
    /// <summary>
    /// Carries no data. The type alone tells handlers to holster the weapon.
    /// </summary>
    public class GearCommandHolsterWeapon : GearCommandBase<GearCommandHolsterWeapon> { }
}
