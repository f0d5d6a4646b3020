namespace Assets.IntenseTPS.Scripts.AI
{
    /// <summary>
    /// When an activated action is finished: when the action says so, when every director has finished its state, or both.
    /// </summary>
    public enum AIActionFinishType
    {
        ActionOnly,
        StateOnly,
        Both
    }
}
