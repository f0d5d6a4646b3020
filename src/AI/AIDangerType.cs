namespace Assets.IntenseTPS.Scripts.AI
{
    /// <summary>
    /// Value of the haveDangerType world key.
    /// </summary>
    public enum AIDangerType
    {
        None,
        NoDanger,
        Supressed
    }
}
