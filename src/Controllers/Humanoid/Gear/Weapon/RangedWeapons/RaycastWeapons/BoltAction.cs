/*
 * Raycast rifle that must cycle its bolt between shots. One fire command shoots and marks the
 * chamber empty; the next starts a timed bolt cycle. Update finishes that cycle after shellOut
 * seconds by ejecting a shell and rechambering. While the bolt moves, fire and reload commands are
 * refused, and a reload also rechambers at once.
 */
using UnityEngine;

namespace Assets.IntenseTPS.Scripts.Controllers.Humanoid.Gear.Weapon.RangedWeapons.RaycastWeapons
{
    public class BoltAction : RayCastWeaponBase
    {
        [Header("*****Bolt action gun*****")]
        public float shellOut = 10;
        public AudioSource boltSound;
        
        private Vector3 _leftPos;
        private Vector3 _leftRot;
        private float timer;
        private bool boltMoving; 
        private bool emptyChamber;

        public override void SetInt(bool inhand = false)
        {
            base.SetInt(inhand);
            
            _leftPos = leftHand.localPosition;
            _leftRot = leftHand.localEulerAngles;

            // Forces single shots, whatever fire mode the base set.
            FireMode = SingleProjectile;
             
        }
        public override bool CanProcessCommand(GearCommandReloadWeapon command)
        { 
            if (boltMoving)
            {
                return false;
            }
            return base.CanProcessCommand(command);
        }

        public override void ProcessCommand(GearCommandReloadWeapon command)
        {
            base.ProcessCommand(command);
            emptyChamber = false;
        }

        public override bool CanProcessCommand(GearCommandFireWeapon command)
        {
            if (boltMoving)
            {
                return false;
            }
            return base.CanProcessCommand(command);
        }

        public override void ProcessCommand(GearCommandFireWeapon command)
        {
            // Example: the first pull fires and sets emptyChamber; the second pull, with rounds
            // left, only works the bolt; once the cycle ends, the third pull fires.
            if (!emptyChamber)
            {
                base.ProcessCommand(command);
                emptyChamber = true;
            }
            else
            {
                if (CurrentClip && CurrentClip.Projectile
                    && CurrentClip.CurrentCount > 0)
                {
                    // Without an Animator the cycle never starts, so emptyChamber stays set and
                    // further fire commands do nothing until a reload.
                    if (Animator)
                    {
                        if (boltSound) Instantiate(boltSound, transform);
                        _RWeaponDriver.Shake();
                        Animator.SetTrigger(weaponAnimParam_Fire);
                        timer = 0;
                        boltMoving = true;
                    }
                }
            }
        }

        private void Update()
        {
            if (boltMoving)
            {
                timer += Time.deltaTime;
            }

            if (timer > shellOut)
            {
                timer = 0;
                // A sound chance of 1 means the shell ejected here always gets its hit sound when
                // the projectile has one.
                ShellOut(1f);
                _RWeaponDriver.Shake();
                emptyChamber = false;
                boltMoving = false;
            }
        } 
    }
}
