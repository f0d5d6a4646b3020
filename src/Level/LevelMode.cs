namespace Assets.IntenseTPS.Scripts.Level
{
    /// <summary>
    /// The mode of the level chosen in LevelWindow. No mode is read yet.
    /// </summary>
    public enum LevelMode
    {
    }
}
