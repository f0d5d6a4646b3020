/*
 * Forwards per-frame updates and animator state-machine callbacks (enter, update, exit) to the
 * weapon the inherited gear logic reports as currently active, and skips them when there is none.
 * Awake must run first, because it creates the WeaponEvents holder that the animation-event
 * methods at the bottom read. Subscribers to those delegates are told when the pull-out, holster
 * and reload steps are reached. On death it lets the active weapon react, then hands a humanoid
 * body over to physics.
 */
#region

using UnityEngine;

#endregion

namespace Assets.IntenseTPS.Scripts.Controllers.Humanoid.Gear.Weapon
{
    public abstract class WeaponManager : LayeredMonoBasedInventoryGearManagerWithSmbUpdater<WeaponManagerController, WeaponBase, WeaponDriver>
    {
        /// <summary>
        /// Serialized so it is set in the Inspector, and exposed read-only through AgentProps.
        /// </summary>
        [SerializeField]
        private WeaponAgentProps agentProps;

        public WeaponAgentProps AgentProps
        {
            get
            {
                return agentProps;
            }
        }

        public WeaponManagerEvents WeaponEvents { get; private set; }

        protected virtual void Awake()
        {
            // Created here so the animation-event methods below can read WeaponEvents; before
            // Awake runs it is null.
            WeaponEvents = new WeaponManagerEvents();
        }

        protected virtual void Update()
        {
            if (CurrentActiveGear != null)
            {
                CurrentActiveGear.OnOwnerUpdate();
            }
        }

        protected virtual void OnDestroy()
        {
            if (CurrentActiveGear != null)
            {
                // The active weapon's GameObject is destroyed along with this manager.
                Destroy(CurrentActiveGear.gameObject);
            }
        }

        public override void OnStateEnter(AnimatorStateInfo stateInfo, int layerIndex)
        {
            if (CurrentActiveGear != null)
            {
                CurrentActiveGear.OnStateEnterCurrentUser(stateInfo);
            }
        }

        public override void OnStateUpdate(AnimatorStateInfo stateInfo, int layerIndex)
        {
            if (CurrentActiveGear != null)
            {
                CurrentActiveGear.OnStateUpdateCurrentUser(stateInfo);
            }
        }

        public override void OnStateExit(AnimatorStateInfo stateInfo, int layerIndex)
        {
            if (CurrentActiveGear != null)
            {
                CurrentActiveGear.OnStateExitCurrentUser(stateInfo);
            }
        }

        public override WeaponManagerController CreateController(string _message = null)
        {
            return new WeaponManagerController();
        }

        /// <summary>
        /// Blocks aiming, pulling out, reloading and side switching but still allows holstering, so
        /// a weapon in hand can only be put away.
        /// </summary>
        public override WeaponManagerController CreateSelfDisablerController()
        {
            var c = CreateController();
            c.canAimWeapon = false;
            c.canHolster = true;
            c.canPullOutWeapon = false;
            c.canReload = false;
            c.CanSwitchSide = false;
            return c;
        }

        protected override void OnAgentDead()
        {
            // A disabled manager ignores death entirely, so neither the base handling nor the
            // switch to physics happens.
            if (enabled)
            {
                base.OnAgentDead();

                if (CurrentActiveGear != null)
                {
                    CurrentActiveGear.OnUserAgentDead();
                }

                var animator = GetComponent<Animator>();

                // Only humanoid rigs switch to physics: child colliders become solid, child bodies
                // become dynamic, and the animator stops so it no longer drives the bones.
                if (animator && animator.isHuman)
                {
                    foreach (var c in GetComponentsInChildren<Collider>())
                    {
                        c.isTrigger = false;
                    }

                    foreach (var r in GetComponentsInChildren<Rigidbody>())
                    {
                        r.isKinematic = false;
                    }

                    animator.enabled = false;
                }

                // GetComponentsInChildren also returns this object's own collider and body, so
                // these later steps override the loops for the root: its collider is turned off
                // and its body is made kinematic again.
                Collider selfCollider = GetComponent<Collider>();
                if (selfCollider)
                {
                    selfCollider.enabled = false;
                }

                Rigidbody selfBody = GetComponent<Rigidbody>();
                if (selfBody)
                {
                    selfBody.collisionDetectionMode = CollisionDetectionMode.ContinuousSpeculative;
                    selfBody.isKinematic = true;
                }
            }
        }

        #region called by animation mecanim

        /// <summary>
        /// Each method below is meant as an animation-event target and invokes the matching
        /// delegate only when something has subscribed.
        /// </summary>
        public void PullingOutHandOnWeapon01()
        {
            if (WeaponEvents.PullingOutHandOnWeapon01 != null)
            {
                WeaponEvents.PullingOutHandOnWeapon01();
            }
        }

        public void HolsteringHandOffWeapon01()
        {
            if (WeaponEvents.HolsteringHandOffWeapon01 != null)
            {
                WeaponEvents.HolsteringHandOffWeapon01();
            }
        }

        public void ReloadingHandOnClip01()
        {
            if (WeaponEvents.ReloadingHandOnClip01 != null)
            {
                WeaponEvents.ReloadingHandOnClip01();
            }
        }

        public void ReloadingClipToWeapon01()
        {
            if (WeaponEvents.ReloadingClipToWeapon01 != null)
            {
                WeaponEvents.ReloadingClipToWeapon01();
            }
        }

        public void ReloadingReloadDone01()
        {
            if (WeaponEvents.ReloadingReloadDone01 != null)
            {
                WeaponEvents.ReloadingReloadDone01();
            }
        }

        #endregion
    }
}
