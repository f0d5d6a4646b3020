using UnityEngine;

namespace Assets.IntenseTPS.Scripts.Controllers.Humanoid.Gear.Weapon
{
    /// <summary>
    /// Base for weapon gear. It handles the pull-out and holster commands and reads the owner's animator,
    /// weapon manager and weapon props once the owner is set.
    /// </summary>
    public abstract class WeaponBase : MonoBasedInventoryGear, IGearCommandHandler<GearCommandPullOutWeapon>, IGearCommandHandler<GearCommandHolsterWeapon>
    {
        /// <summary>
        /// Projectile counts passed to the driver's OnFire: none is a dry fire.
        /// </summary>
        protected const int NoProjectile = 0, SingleProjectile = 1;

        [SerializeField]
        private Sprite hudSprite;

        public Sprite HudSprite
        {
            get
            {
                return hudSprite;
            }
        }

        public abstract bool CanProcessCommand(GearCommandPullOutWeapon command);
        public abstract void ProcessCommand(GearCommandPullOutWeapon command);
        public abstract bool CanProcessCommand(GearCommandHolsterWeapon command);
        public abstract void ProcessCommand(GearCommandHolsterWeapon command);

        protected Animator AgentAnimator { get; private set; }
        protected WeaponManager weaponMan { get; private set; }
        protected WeaponAgentProps AgentWeaponProps { get; private set; }

        public override void OnAfterCloneGearOwnerSet()
        {
            if (GearOwner)
            {
                AgentAnimator = GearOwner.GetComponent<Animator>();
                weaponMan = GearOwner.GetComponent<WeaponManager>();
                if (!weaponMan)
                {
                    Debug.Log("Weapon manager not found on agent");
                }
                AgentWeaponProps = weaponMan ? weaponMan.AgentProps : null;
            }
        }

        public virtual void OnStateUpdateCurrentUser(AnimatorStateInfo stateInfo) { }
        public virtual void OnStateEnterCurrentUser(AnimatorStateInfo stateInfo) { }
        public virtual void OnStateExitCurrentUser(AnimatorStateInfo stateInfo) { }
        public virtual void OnOwnerUpdate() { }

        /// <summary>
        /// Called on the owner's death. The weapon and its driver are destroyed at the end of the frame,
        /// so overrides can still use them after this call.
        /// </summary>
        public virtual void OnUserAgentDead()
        {
            Destroy(gameObject);
        }
    }
}
