namespace Assets.IntenseTPS.Scripts.Controllers.Humanoid.Gear {

    /// <summary>
    /// A command sent to a gear and its driver. It dispatches itself to the handlers able to process it.
    /// </summary>
    public interface IGearCommand {

        void DispatchToProcessCommand(IGearCommandHandler handler);

        bool DispatchToCanProcessCommand(IGearCommandHandler handler);
    }
}
