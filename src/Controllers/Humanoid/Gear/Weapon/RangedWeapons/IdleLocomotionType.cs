namespace Assets.IntenseTPS.Scripts.Controllers.Humanoid.Gear.Weapon.RangedWeapons
{
    /// <summary>
    /// How an agent moves while its ranged weapon is out and not aiming: the relaxed animated idle, or
    /// turned with the weapon.
    /// </summary>
    public enum IdleLocomotionType
    {
        IDLE_ANIMATED,
        TURNED_WEAPON
    }
}
