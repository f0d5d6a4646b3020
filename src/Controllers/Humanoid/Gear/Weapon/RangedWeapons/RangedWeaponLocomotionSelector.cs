namespace Assets.IntenseTPS.Scripts.Controllers.Humanoid.Gear.Weapon.RangedWeapons
{
    /// <summary>
    /// Names the locomotion types that a ranged weapon's driver selects from.
    /// </summary>
    public static class RangedWeaponLocomotionSelector
    {
        public static class LocomotionType
        {
            public const IdleLocomotionType IDLE_ANIMATED = IdleLocomotionType.IDLE_ANIMATED;
        }
    }
}
