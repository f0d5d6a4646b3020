namespace Assets.IntenseTPS.Scripts.Controllers.Humanoid.Gear {

    /// <summary>
    /// Marks a class that has an owner of type T_GearOwner.
    /// </summary>
    public interface IGearOwner<T_GearOwner> {
    }
}
