/*
 * Kind of a playing audio; NULL is first, so the default.
 */
namespace Assets.IntenseTPS.Scripts.Audio
{
    public enum PlayingAudioType
    {
        NULL,
        Weapon,
        Explosion
    }
}
