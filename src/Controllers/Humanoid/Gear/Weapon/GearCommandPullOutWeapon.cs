namespace Assets.IntenseTPS.Scripts.Controllers.Humanoid.Gear.Weapon
{
    /// <summary>
    /// Carries no data. The type alone tells handlers to pull out the weapon.
    /// </summary>
    public class GearCommandPullOutWeapon : GearCommandBase<GearCommandPullOutWeapon> { }
}
