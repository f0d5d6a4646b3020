/*
 * Holds permission flags for weapon actions (pull out, the aim styles, unaim, reload, holster and
 * side switching) and a set of delegate fields for weapon animation moments, aim changes and
 * firing. The constructor calls ResetBlockers, which allows pull-out, aim and unaim, hip and sight
 * aiming, reload, holster and side switching, and disallows scope, blind and edge aiming.
 * CanBlindAim and CanEdgeAim are write-only shortcuts that set all of their directional flags
 * together.
 */
using System;

namespace Assets.IntenseTPS.Scripts.Controllers.Humanoid.Gear.Weapon
{
    public class WeaponManagerEvents
    {
        public Action PullingOutHandOnWeapon01;
        public Action HolsteringHandOffWeapon01;
        public Action ReloadingHandOnClip01;
        public Action ReloadingClipToWeapon01;
        public Action ReloadingReloadDone01;
        public Action<RangedWeapons.AimType> OnRangedWeaponAim;
        public Action OnRangedWeaponUnAim;
        /// <summary>
        /// The two Vector3 arguments are passed by whoever invokes OnFire; no invocation appears
        /// here.
        /// </summary>
        public Action<UnityEngine.Vector3, UnityEngine.Vector3> OnFire;
    }

    public class WeaponManagerController
    {
        #region Can Flags

        public bool canPullOutWeapon
        {
            get;
            set;
        }

        public bool canAimWeapon
        {
            get;
            set;
        }

        public bool canUnAimWeapon
        {
            get;
            set;
        }

        public bool CanHipFireAim
        {
            get;
            set;
        }

        public bool CanSightAim
        {
            get;
            set;
        }

        public bool CanScopeAim
        {
            get;
            set;
        }

        public bool CanBlindAimUp
        {
            get;
            set;
        }

        public bool CanBlindAimLeft
        {
            get;
            set;
        }

        public bool CanBlindAimRight
        {
            get;
            set;
        }

        public bool CanEdgeAimLeft
        {
            get;
            set;
        }

        public bool CanEdgeAimRight
        {
            get;
            set;
        }

        /// <summary>
        /// Has no getter, so read the three directional flags; setting true enables up, left and
        /// right at once.
        /// </summary>
        public bool CanBlindAim
        {
            set
            {
                CanBlindAimLeft = value;
                CanBlindAimRight = value;
                CanBlindAimUp = value;
            }
        }

        /// <summary>
        /// Has no getter; setting it writes both the left and right edge-aim flags.
        /// </summary>
        public bool CanEdgeAim
        {
            set
            {
                CanEdgeAimLeft = value;
                CanEdgeAimRight = value;
            }
        }

        public bool canReload
        {
            get;
            set;
        }

        public bool canHolster
        {
            get;
            set;
        }

        public bool CanSwitchSide
        {
            get;
            set;
        }
        #endregion

        public WeaponManagerController()
        {
            ResetBlockers();
        }

        /// <summary>
        /// Can be called again to return every flag to its default. Scope, blind and edge aiming
        /// start disabled and must be switched on explicitly.
        /// </summary>
        public void ResetBlockers()
        {
            canAimWeapon = true;
            canUnAimWeapon = true;

            CanHipFireAim = true;
            CanSightAim = true;
            CanScopeAim = false;

            canPullOutWeapon = true;
            canReload = true;
            canHolster = true;

            CanBlindAimUp = false;

            CanBlindAimLeft = false;
            CanBlindAimRight = false;

            CanEdgeAimLeft = false;
            CanEdgeAimRight = false;

            CanSwitchSide = true;
        }

    }
}
