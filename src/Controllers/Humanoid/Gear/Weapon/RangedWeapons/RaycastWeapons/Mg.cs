/*
 * Belt-fed machine gun. Loading a magazine whose ID is listed in beltFeed swaps the reload sounds
 * for the belt ones. Reloads are refused while chamberLoad is set. A TopUp animator flag is held
 * from reload start until the reload finishes or is cancelled, and each shot ejects a shell with a
 * low chance of a hit sound.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Assets.IntenseTPS.Scripts.Controllers.Humanoid.Gear.Weapon.RangedWeapons.RaycastWeapons
{
    public class Mg : RayCastWeaponBase
    {
        [Header("*****Machine gun*****")]
        public List<AudioSource> beltLoadPrefabs;
        /// <summary>
        /// Magazine IDs that count as belt feeds; duplicate IDs just repeat the same assignment.
        /// </summary>
        public List<int> beltFeed;
        public static readonly int weaponAnimParam_TopUp = Animator.StringToHash("TopUp");

        public override void InstanMagazine(int MagazineID)
        {
            base.InstanMagazine(MagazineID);
            foreach (var beltid in beltFeed)
            {
                if (MagazineID == beltid)
                {
                    // The swap persists: nothing in this class puts back the earlier reload sounds
                    // when a non-belt magazine is loaded later.
                    sounds.reloadPrefabs = beltLoadPrefabs;
                }
            }
        }

        public override bool CanProcessCommand(GearCommandReloadWeapon command)
        {
            return base.CanProcessCommand(command) && !chamberLoad;
        }

        public override void ProcessCommand(GearCommandReloadWeapon command)
        {
            base.ProcessCommand(command);
            
            if (Animator)
            {
                Animator.SetBool(weaponAnimParam_TopUp, true);
            }

        }

        public override void ProcessCommand(GearCommandFireWeapon command)
        {
            base.ProcessCommand(command);
        }
        /// <summary>
        /// Clears the TopUp flag set at reload start; OnCancelReload does the same, so an aborted
        /// reload also drops it.
        /// </summary>
        public override void CurrentUserReloadingReloadDone01()
        {
            base.CurrentUserReloadingReloadDone01();
            if (Animator)
            {
                Animator.SetBool(weaponAnimParam_TopUp, false);
            }
        }
        protected override void OnCancelReload()
        {
            base.OnCancelReload();
            if (Animator)
            {
                Animator.SetBool(weaponAnimParam_TopUp, false);
            }
        }

        public override bool RayCastFire(GearCommandFireWeapon command)
        {
            bool isFire = base.RayCastFire(command);
            
            if (isFire)
            {
                // A chance of 0.2 gives roughly one shell in five a hit sound.
                ShellOut(0.2f);
                if (Animator)
                    Animator.SetTrigger(weaponAnimParam_Fire);
            }
            return isFire;
        }
    }
}
