/*
 * Memory entry holding the current ranged weapon's projectile object, fixed at construction.
 */
using UnityEngine;

namespace Assets.IntenseTPS.Scripts.AI.AIMemInfos
{
    public class AIMemInfoCurrentRangedWeaponProjectile : AIMemInfo
    {
        public GameObject Projectile { get; private set; }

        public AIMemInfoCurrentRangedWeaponProjectile(GameObject _projectile)
        {
            Projectile = _projectile;
        }

        public override string ToString()
        {
            // Requires a non-null Projectile, since its name is read without a check.
            return base.ToString() + " " + Projectile.name;
        }
    }
}
