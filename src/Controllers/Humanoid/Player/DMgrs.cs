namespace Assets.IntenseTPS.Scripts.Controllers.Humanoid.Player
{
    /// <summary>
    /// The managers that PlayerDisabler can disable, one bit each.
    /// </summary>
    [System.Flags]
    public enum DMgrs
    {
        WeaponMan = 1,
        LocomMan = 2,
        LookIKMan = 4,
        CoverMan = 8,
        ThrowMan = 16
    }
}
