namespace Assets.IntenseTPS.Scripts.AI
{
    /// <summary>
    /// A message one agent's memory sends to a friend's.
    /// </summary>
    public interface IAIMessage
    {
        void DispatchToProcessMessage(IAIMessageHandler handler);
    }
}
