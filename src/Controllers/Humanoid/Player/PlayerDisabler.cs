/*
 * Temporarily silences a humanoid's gameplay managers found on the same GameObject. Start finds
 * the look IK, weapon, cover, throwable, locomotion and item collect managers and asks each of the
 * first five to build its own disabler controller. OverrideDisableManagers installs those
 * disablers as overrides under a caller-chosen key. ReleaseDisabledManagers removes them using the
 * same key. Start must have run first, or every manager field is still empty and both calls do
 * nothing.
 */
using Assets.IntenseTPS.Scripts.Controllers.Humanoid.Cover;
using Assets.IntenseTPS.Scripts.Controllers.Humanoid.Gear.Throwable;
using Assets.IntenseTPS.Scripts.Controllers.Humanoid.Gear.Weapon;
using Assets.IntenseTPS.Scripts.Controllers.Humanoid.Locomotion;
using Assets.IntenseTPS.Scripts.Controllers.Humanoid.LookIK;
using UnityEngine;

namespace Assets.IntenseTPS.Scripts.Controllers.Humanoid.Player
{
    public class PlayerDisabler : MonoBehaviour
    {
        /// <summary>
        /// Each manager is stored with the disabler controller it created for itself. A pair is
        /// used only when both exist.
        /// </summary>
        private WeaponManager weaponMan;
        private WeaponManagerController weaponDisabler;

        private LocomotionManager locomMan;
        private LocomotionController locomDisabler;

        private LookIKManager lookIKMan;
        private LookIKController lookIKDisabler;

        private CoverManager coverMan;
        private CoverController coverDisabler;

        private ThrowableManager throwMan;
        private ThrowableManagerController throwDisabler;

        /// <summary>
        /// This manager gets no disabler controller. It is switched off and on through its enabled
        /// flag instead.
        /// </summary>
        private ItemCollectManager itemCoMan;

        /// <summary>
        /// Missing components are skipped, so their fields stay null and later calls pass over
        /// them.
        /// </summary>
        private void Start()
        {
            lookIKMan = GetComponent<LookIKManager>();
            if (lookIKMan)
            {
                lookIKDisabler = lookIKMan.CreateSelfDisablerController();
            }

            weaponMan = GetComponent<WeaponManager>();
            if (weaponMan)
            {
                weaponDisabler = weaponMan.CreateSelfDisablerController();
            }

            coverMan = GetComponent<CoverManager>();
            if (coverMan)
            {
                coverDisabler = coverMan.CreateSelfDisablerController();
            }

            throwMan = GetComponent<ThrowableManager>();
            if (throwMan)
            {
                throwDisabler = throwMan.CreateSelfDisablerController();
            }

            locomMan = GetComponent<LocomotionManager>();
            if (locomMan)
            {
                locomDisabler = locomMan.CreateSelfDisablerController();
            }

            itemCoMan = GetComponent<ItemCollectManager>();
        }

        /// <summary>
        /// Only managers whose flag is set in flags, and that exist with a disabler, are overridden
        /// by _id at _priority, which defaults to -10.
        /// </summary>
        public void OverrideDisableManagers(DMgrs flags, string _id, short _priority = -10)
        {
            if (HasFlag(flags, DMgrs.WeaponMan) && weaponMan && weaponDisabler != null)
            {
                weaponMan.OverrideController(_id, _priority, weaponDisabler, 0f);
            }
            if (HasFlag(flags, DMgrs.LocomMan) && locomMan && locomDisabler != null)
            {
                locomMan.OverrideController(_id, _priority, locomDisabler, 0f);
            }
            if (HasFlag(flags, DMgrs.LookIKMan) && lookIKMan && lookIKDisabler != null)
            {
                lookIKMan.OverrideController(_id, _priority, lookIKDisabler, 0f);
            }
            if (HasFlag(flags, DMgrs.CoverMan) && coverMan && coverDisabler != null)
            {
                coverMan.OverrideController(_id, _priority, coverDisabler, 0f);
            }
            if (HasFlag(flags, DMgrs.ThrowMan) && throwMan && throwDisabler != null)
            {
                throwMan.OverrideController(_id, _priority, throwDisabler, 0f);
            }
            // The item collect manager is switched off whatever flags say.
            if (itemCoMan)
            {
                itemCoMan.enabled = false;
            }
        }

        /// <summary>
        /// A manager is released only if it currently holds an override under this _id, so other
        /// keys' overrides stay in place.
        /// </summary>
        public void ReleaseDisabledManagers(string _id)
        {
            if (weaponMan && weaponMan.IsOverridenWithKey(_id))
            {
                weaponMan.ReleaseController(_id, 0f);
            }
            if (locomMan && locomMan.IsOverridenWithKey(_id))
            {
                locomMan.ReleaseController(_id, 0f);
            }
            if (lookIKMan && lookIKMan.IsOverridenWithKey(_id))
            {
                lookIKMan.ReleaseController(_id, 0f);
            }
            if (coverMan && coverMan.IsOverridenWithKey(_id))
            {
                coverMan.ReleaseController(_id, 0f);
            }
            if (throwMan && throwMan.IsOverridenWithKey(_id))
            {
                throwMan.ReleaseController(_id, 0f);
            }
            // The item collect manager is switched back on whether or not any manager was
            // released.
            if (itemCoMan)
            {
                itemCoMan.enabled = true;
            }
        }

        /// <summary>
        /// True only when every bit of _flag is set. For example, WeaponMan | LocomMan checked for
        /// CoverMan masks to 0, which is not CoverMan, so the result is false.
        /// </summary>
        private static bool HasFlag(DMgrs _flags, DMgrs _flag)
        {
            return (_flags & _flag) == _flag;
        }
    }
}
