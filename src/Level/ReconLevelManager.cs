/*
 * A LevelManager subclass that adds or overrides nothing.
 */
namespace Assets.IntenseTPS.Scripts.Level
{
    public class ReconLevelManager : LevelManager
    {
    }
}
