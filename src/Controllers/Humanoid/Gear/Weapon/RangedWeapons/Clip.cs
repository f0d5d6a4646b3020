using Assets.IntenseTPS.Scripts.Inventory;
using UnityEngine;

namespace Assets.IntenseTPS.Scripts.Controllers.Humanoid.Gear.Weapon.RangedWeapons
{

    /// <summary>
    /// A secondary, supplementary projectile type for ranged weapon drivers which have reload/clips.
    /// </summary>
    public abstract class Clip<T> : MonoBehaviour where T : Projectile
    {
        [SerializeField]
        int currentCount;

        [SerializeField]
        public int maxCount;

        public int ProjectileId
        {
            get;
            private set;
        }

        public int CurrentCount
        {
            get
            {
                return currentCount;
            }
            set
            {
                currentCount = value;
            }
        }

        public int MaxCount
        {
            get
            {
                return maxCount;
            }
        }

        [HideInInspector]
        public T projectile;

        public T Projectile
        {
            get
            {
                return projectile;
            }
        }

        void Awake()
        {
            SetProjectile(projectile);
        }


        /// <summary>
        /// Casts supplementary projectile to the desired type.
        /// 
        /// Allows parameter driver to access clip supplementary projectile's members directly by type.
        /// </summary>
        /// <param name="_projectile"></param>
        public void SetProjectile(T _projectile)

        {
            if (!_projectile)
                return;
            projectile = _projectile;
            ProjectileId = projectile.ProjectileId;
        }
    }
}
