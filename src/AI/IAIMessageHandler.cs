/*
 * The non-generic interface lets AIMemory hold any handler, and AIMessageBase casts it to the
 * typed one.
 */
namespace Assets.IntenseTPS.Scripts.AI
{
    public interface IAIMessageHandler
    {
    }

    public interface IAIMessageHandler<T_MessageType> : IAIMessageHandler where T_MessageType : IAIMessage
    {
        void ProcessMessage(T_MessageType message);
    }
}
