namespace Assets.IntenseTPS.Scripts.Controllers.Humanoid.Gear {

    /// <summary>
    /// Drives the active gear of a manager; the manager asks it to stop using its gear before another gear kicks in.
    /// </summary>
    public interface IGearDriver {

        System.Action OnStoppedUsingOnCannotStopQuick { get; set; }

        bool CanStopUsingQuickForAnotherGearToKickIn();

        void StopQuickOrStartStoppingUsing();

        void OnRemoveLastActiveGear();
    }
}
