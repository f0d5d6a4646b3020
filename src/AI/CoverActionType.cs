/*
 * Two kinds of cover action, Enter and Exit, and no others.
 */
namespace Assets.IntenseTPS.Scripts.AI
{
    public enum CoverActionType
    {
        Enter,
        Exit
    }
}
