namespace Assets.IntenseTPS.Scripts.Controllers.Humanoid.Gear {

    /// <summary>
    /// A gear that a manager keeps as the active gear of its owner.
    /// </summary>
    public interface IGear<T_GearOwner> {

        int GearID { get; }

        void OnAfterCloneGearOwnerSet();

        void OnBeforeCloneGearOwnerDelete();

        void OnRemoveLastActiveGear();
    }
}
