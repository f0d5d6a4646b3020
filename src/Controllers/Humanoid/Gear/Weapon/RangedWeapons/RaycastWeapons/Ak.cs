/*
 * Extends the raycast weapon with a locked-open "Hang" animator state. After a shot empties the
 * clip, the weapon's animator holds Hang, and any reload clears it. Each successful shot also
 * ejects a shell, with an even chance of a landing sound, and sets the weapon's own fire trigger.
 * Reloads are refused when chamberLoad is set and CanChamberLoad is off.
 */
using Assets.IntenseTPS.Scripts.Audio;
using Assets.IntenseTPS.Scripts.Common;
using UnityEngine;

namespace Assets.IntenseTPS.Scripts.Controllers.Humanoid.Gear.Weapon.RangedWeapons.RaycastWeapons
{
    public class Ak : RayCastWeaponBase
    {
        
        [Header("*****Auto gun*****")]
        public bool CanHang = true;
        public bool CanChamberLoad = true;
        public static readonly int weaponAnimParam_Hang = Animator.StringToHash("Hang");
        
        public override bool CanProcessCommand(GearCommandReloadWeapon command)
        {
            // Refuses only the case where chamberLoad is set and this gun disallows it; every
            // other reload falls through to the base rules.
            if(chamberLoad) if (!CanChamberLoad)
            {
                return false;
            }
            
            return base.CanProcessCommand(command);
        }
        
        public override void ProcessCommand(GearCommandFireWeapon command)
        {
            base.ProcessCommand(command);
            // Runs right after base returns; when the base defers the shot through WaitFire, the
            // count read here is the one from before that shot lands.
            if (CurrentClip && CurrentClip.Projectile && CurrentClip.CurrentCount <= 0)
            {
                if (Animator && CanHang)
                {
                    Animator.SetBool(weaponAnimParam_Hang, true);
                }
            }
        }

        public override void ProcessCommand(GearCommandReloadWeapon command)
        {
            base.ProcessCommand(command);
            if (Animator && CanHang)
            {
                Animator.SetBool(weaponAnimParam_Hang, false);
            }
        }

        public override bool RayCastFire(GearCommandFireWeapon command)
        {
            bool isFire = base.RayCastFire(command);
            
            if (isFire)
            {
                // A chance of 0.5 gives about half the ejected shells a hit sound.
                ShellOut(0.5f);
                if (Animator)
                    Animator.SetTrigger(weaponAnimParam_Fire);
            }
            return isFire;
        }
    }
}
