/*
 * Sends a message to its handler in two casts: the message to its own type, then the handler to
 * the typed interface for it. If either cast fails, the message is dropped without any error.
 */
namespace Assets.IntenseTPS.Scripts.AI
{
    /// <summary>
    /// Base message that dispatches itself to handlers able to process its concrete message type.
    /// </summary>
    public class AIMessageBase<T_MessageType> : IAIMessage where T_MessageType : class, IAIMessage
    {
        public void DispatchToProcessMessage(IAIMessageHandler handler)
        {
            // This succeeds only when this object really is a T_MessageType, as when a message
            // class names itself as the type argument.
            T_MessageType message = this as T_MessageType;
            if (message != null)
            {
                DynamicDispatchToProcessMessage(handler, message);
            }
        }

        protected void DynamicDispatchToProcessMessage(IAIMessageHandler handler, T_MessageType mt)
        {
            // A handler that does not implement the interface for this message type ignores it
            // silently.
            IAIMessageHandler<T_MessageType> typedHandler = handler as IAIMessageHandler<T_MessageType>;
            if (typedHandler != null)
            {
                typedHandler.ProcessMessage(mt);
            }
        }
    }
}
