/*
 * Side of an agent, held in AgentHealth.faction; Red is the default.
 */
namespace Assets.IntenseTPS.Scripts.Common
{
    public enum Faction
    {
        Red,
        Blue,
        Green,
        Neutral
    }
}
