namespace Assets.IntenseTPS.Scripts.AI
{
    /// <summary>
    /// How long a blackboard fact lives: one brain update, until the next plan, or until removed.
    /// </summary>
    public enum BlackboardDataSurviveTime
    {
        Quick,
        UntilReplan,
        UntilRemove
    }
}
