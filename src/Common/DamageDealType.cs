/*
 * Kind of a hit, passed through AgentHealth's OnDamageDealed event.
 */
namespace Assets.IntenseTPS.Scripts.Common
{
    public enum DamageDealType
    {
        BulletToBody,
        Explosion
    }
}
