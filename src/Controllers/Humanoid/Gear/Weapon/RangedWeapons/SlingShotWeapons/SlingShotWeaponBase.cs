/*
 * Base for launchers that fire physical RigidbodyProjectile rounds instead of raycasts. A fire
 * command spawns and launches a projectile at once, with no trigger delay and no silenced sound,
 * and decrements the clip. breakingAction chooses when the spent shell leaves. When it is false,
 * the projectile ejects the shell on every shot along with the weapon's fire animation. When it is
 * true, the shell is ejected at reload start, and the Popup animator flag is held until the reload
 * finishes or is cancelled.
 */
using Assets.IntenseTPS.Scripts.Audio;
using Assets.IntenseTPS.Scripts.Common;
using UnityEngine;

namespace Assets.IntenseTPS.Scripts.Controllers.Humanoid.Gear.Weapon.RangedWeapons.SlingShotWeapons
{
    public abstract class SlingShotWeaponBase : RangedWeaponWithVisibleClip<RigidbodyProjectileClip,RigidbodyProjectile>
    {
        /// <summary>
        /// True ejects the shell on reload; false ejects it on fire.
        /// </summary>
        public bool breakingAction = true;
        public Transform EmptyShellPoint;
        public Vector3 EmptyShellMinForce;
        public Vector3 EmptyShellMaxForce;
        public GameObject Smoke;
        /// <summary>
        /// Filled lazily from weaponMan on the first fire if left unset.
        /// </summary>
        public AgentHealth health;
        
        public static readonly int weaponAnimParam_Popup = Animator.StringToHash("Popup");
        public override void ProcessCommand(GearCommandFireWeapon command)
        {
            if (!health)
            {
                health = weaponMan.GetComponent<AgentHealth>();
            }
            if (CurrentClip && CurrentClip.Projectile)
            {
                if (CurrentClip.CurrentCount > 0)
                {
                    
                    // Spawned without a parent, so it does not follow the weapon after launch.
                    var instantiatedProj = Instantiate(CurrentClip.Projectile, ProjectileSpawnPoint, Quaternion.identity, null);
                    Vector3 dir = GetDirectionSpread() * (_RWeaponDriver.tryFireToPosition -ProjectileSpawnPoint).normalized;
                    if (_RWeaponDriver && _RWeaponDriver._WeaponMan && _RWeaponDriver._WeaponMan.WeaponEvents.OnFire != null)
                    {
                        _RWeaponDriver._WeaponMan.WeaponEvents.OnFire(ProjectileSpawnPoint, dir);
                    }
                    if (Smoke) Instantiate(Smoke, ProjectileSpawnPoint, Quaternion.identity, null);
                    // The shooter's faction and player flag travel with the projectile for its own
                    // damage checks.
                    instantiatedProj.EnableRbProjectile (dir, health.faction, health.Player); 
                    if(!breakingAction) instantiatedProj.EmptyShell(this);
                    
                    PlayRandomSound(transform.position, Sounds.fireSoundPrefabs, transform.parent, PlayingAudioType.Weapon,_RWeaponDriver.AgentTransform.gameObject);              

                    CurrentClip.CurrentCount--;

                    // Break-action weapons skip the weapon animator's fire trigger; only the
                    // agent's fire trigger plays for them.
                    if (Animator && !breakingAction)
                    {
                        Animator.SetTrigger(weaponAnimParam_Fire);
                    }

                    AgentAnimator.SetTrigger(cap_Fire);
                    
                    LastFireTime = Time.time;

                    base.ProcessCommand(command);
                    _RWeaponDriver.OnFire(SingleProjectile);
                }
                else
                {
                    // An empty clip only notifies the driver; with no clip or no projectile,
                    // nothing happens at all.
                    _RWeaponDriver.OnFire(NoProjectile);
                }
            }
            
        }
        public override void ProcessCommand(GearCommandReloadWeapon command)
        { 
            base.ProcessCommand(command);
            if (Animator && breakingAction)
            {
                // Both the ejection and the Popup flag depend on an Animator being present.
                currentClip.projectile.EmptyShell(this);
                Animator.SetBool(weaponAnimParam_Popup, true);
            }
        }
        public override void CurrentUserReloadingReloadDone01()
        {
            base.CurrentUserReloadingReloadDone01();
            if (Animator && breakingAction)
            {
                Animator.SetBool(weaponAnimParam_Popup, false);
            }
        }
        protected override void OnCancelReload()
        {
            base.OnCancelReload();
            if (Animator && breakingAction)
            {
                Animator.SetBool(weaponAnimParam_Popup, false);
            }
        }
    }

}
