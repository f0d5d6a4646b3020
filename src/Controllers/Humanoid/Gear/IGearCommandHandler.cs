namespace Assets.IntenseTPS.Scripts.Controllers.Humanoid.Gear {

    /// <summary>
    /// Anything that gear commands can be dispatched to.
    /// </summary>
    public interface IGearCommandHandler {
    }

    /// <summary>
    /// A handler that processes commands of type T.
    /// </summary>
    public interface IGearCommandHandler<T> : IGearCommandHandler {

        bool CanProcessCommand(T command);

        void ProcessCommand(T command);
    }
}
