namespace Assets.IntenseTPS.Scripts.AI.Other
{
    /// <summary>
    /// Order of a patrol route's positions.
    /// </summary>
    public enum PatrolType
    {
        Sequenced,
        Random
    }
}
