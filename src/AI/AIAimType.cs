namespace Assets.IntenseTPS.Scripts.AI
{
    /// <summary>
    /// Value of the aiAimType world key.
    /// </summary>
    public enum AIAimType
    {
        Normal,
        NotAiming,
        CoverBlind
    }
}
