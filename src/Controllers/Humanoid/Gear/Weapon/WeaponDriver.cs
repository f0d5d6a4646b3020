using System.Collections;
using UnityEngine;

namespace Assets.IntenseTPS.Scripts.Controllers.Humanoid.Gear.Weapon
{
    /// <summary>
    /// Added to a weapon clone whose owner is already set. With no owner it leaves the check to the derived
    /// driver; the owner must carry a WeaponManager.
    /// </summary>
    public abstract class WeaponDriver : MonoBasedInventoryGearDriver, IGearCommandHandler<GearCommandPullOutWeapon>, IGearCommandHandler<GearCommandHolsterWeapon>
    {
        public abstract bool CanProcessCommand(GearCommandPullOutWeapon command);
        public abstract void ProcessCommand(GearCommandPullOutWeapon command);
        public abstract bool CanProcessCommand(GearCommandHolsterWeapon command);
        public abstract void ProcessCommand(GearCommandHolsterWeapon command);

        public Transform AgentTransform { get; private set; }
        public WeaponAgentProps AgentWeaponProps { get; private set; }
        public WeaponManager _WeaponMan { get; private set; }
        protected Animator AgentAnimator { get; private set; }
        protected GameObject CurrentGearOwner { get; private set; }

        protected virtual void Awake()
        {
            var gear = GetComponent<WeaponBase>();
            if (gear)
            {
                CurrentGearOwner = gear.GearOwner;
            }
            if (!CurrentGearOwner)
            {
                return;
            }
            AgentTransform = CurrentGearOwner.transform;
            AgentAnimator = CurrentGearOwner.GetComponent<Animator>();
            _WeaponMan = CurrentGearOwner.GetComponent<WeaponManager>();
            AgentWeaponProps = _WeaponMan.AgentProps;
            // LateAwake runs one frame later on the manager's coroutine, because Attacher deactivates
            // this object.
            _WeaponMan.StartCoroutine(CallLateAwake());
        }

        private IEnumerator CallLateAwake()
        {
            yield return null;
            // A driver destroyed within its first frame gets no LateAwake.
            if (this)
            {
                LateAwake();
            }
        }

        /// <summary>
        /// Puts the new weapon away until it is pulled out.
        /// </summary>
        protected virtual void LateAwake()
        {
            Attacher();
        }

        /// <summary>
        /// Hides the weapon off the agent's hand.
        /// </summary>
        public abstract void Attacher();

        /// <summary>
        /// Shows the weapon under setParent.
        /// </summary>
        public abstract void Detacher(bool enableComponents, Transform setParent = null);

        public virtual bool LastCommandFinished()
        {
            return true;
        }

        protected virtual void OnDestroy() { }
        protected virtual void Update() { }
    }
}
