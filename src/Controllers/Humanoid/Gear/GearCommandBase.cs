/*
 * Routes a command to a handler at run time: the command casts itself to T_CommandType, then casts
 * the handler to IGearCommandHandler<T_CommandType>, and calls ProcessCommand or CanProcessCommand
 * only when both casts succeed. If either cast fails, processing does nothing and the can-process
 * check answers true.
 */
namespace Assets.IntenseTPS.Scripts.Controllers.Humanoid.Gear {

    /// <summary>
    /// Base command that dispatches itself to handlers able to process its concrete command type.
    /// </summary>
    public class GearCommandBase<T_CommandType> : IGearCommand where T_CommandType : class, IGearCommand {

        public void DispatchToProcessCommand(IGearCommandHandler handler) {
            // This cast fails when a subclass passes a T_CommandType that is not its own type.
            T_CommandType command = this as T_CommandType;
            if (command != null) {
                DynamicDispatchToProcessCommand(handler, command);
            }
        }

        protected void DynamicDispatchToProcessCommand(IGearCommandHandler handler, T_CommandType ct) {
            IGearCommandHandler<T_CommandType> typedHandler = handler as IGearCommandHandler<T_CommandType>;
            if (typedHandler != null) {
                typedHandler.ProcessCommand(ct);
            }
        }

        public bool DispatchToCanProcessCommand(IGearCommandHandler handler) {
            T_CommandType command = this as T_CommandType;
            return command == null || DynamicDispatchToCanProcessCommand(handler, command);
        }

        protected bool DynamicDispatchToCanProcessCommand(IGearCommandHandler handler, T_CommandType ct) {
            IGearCommandHandler<T_CommandType> typedHandler = handler as IGearCommandHandler<T_CommandType>;
            return typedHandler == null || typedHandler.CanProcessCommand(ct);
        }
    }
}
