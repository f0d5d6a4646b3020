namespace Assets.IntenseTPS.Scripts.Controls
{
    /// <summary>
    /// When UserInput fires a listened button: on the frame it goes down, every frame it is held,
    /// on the frame it goes up, or every frame it is not held.
    /// </summary>
    public enum ButtonListenType
    {
        Down,
        Press,
        Up,
        Unpress
    }
}
