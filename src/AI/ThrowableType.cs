namespace Assets.IntenseTPS.Scripts.AI
{
    /// <summary>
    /// Value of the haveThrowableType world key, and the kind of a throwable.
    /// </summary>
    public enum ThrowableType
    {
        None,
        Explosive
    }
}
