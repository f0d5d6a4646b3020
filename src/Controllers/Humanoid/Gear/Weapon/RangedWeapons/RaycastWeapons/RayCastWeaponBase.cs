/*
 * Base for guns that spawn one RaycastProjectile per shot. A fire command that comes after a pause
 * longer than fireRate plus 0.05 s plays a trigger sound and waits triggerDelay in a coroutine
 * before shooting, while boltStay blocks further fire commands. Commands during sustained fire
 * shoot at once. RayCastFire spawns the projectile, aims it with spread toward the driver's
 * target, raises events, sounds and animations, and decrements the clip. It also remembers the
 * projectile so that ShellOut can later spawn its empty-shell prefab, and subclasses hook
 * RayCastFire and ShellOut to add per-gun effects.
 */
using System;
using System.Collections;
using Assets.IntenseTPS.Scripts.Audio;
using Assets.IntenseTPS.Scripts.Common;
using UnityEngine;

namespace Assets.IntenseTPS.Scripts.Controllers.Humanoid.Gear.Weapon.RangedWeapons.RaycastWeapons
{
    public abstract class RayCastWeaponBase : RangedWeaponWithVisibleClip<RayCastProjectileClip,RaycastProjectile>
    {    
        [Header("*****RayCastWeapon*****")]
        [SerializeField] public GameObject muzzleFlashPrefab;
        public GameObject Smoke;

        [SerializeField] private Transform emptyShellPoint;
        [SerializeField] private Vector3 emptyShellMinForce; 
        [SerializeField] private Vector3 emptyShellMaxForce;
        
        /// <summary>
        /// Seconds between the trigger sound and the shot on the delayed path.
        /// </summary>
        public float triggerDelay;
        public AudioSource tirggerPrefab;

        public Transform EmptyShellPoint
        {
            get
            {
                // Falls back to the weapon's own transform so that shells still have a spawn
                // point.
                if (!emptyShellPoint) return transform;
                return emptyShellPoint;
            }
        } 

        public Vector3 EmptyShellMinForce
        {
            get
            {
                return emptyShellMinForce;
            }
        }

        public Vector3 EmptyShellMaxForce
        { 
            get
            {
                return emptyShellMaxForce;
            }
        }

        protected override void Awake()
        {
            base.Awake();
            // When nothing was assigned in the inspector, looks up a direct child with exactly
            // that name.
            if(!emptyShellPoint)
                emptyShellPoint = transform.Find("Empty Shell Point");
        }

        /// <summary>
        /// The last projectile spawned; ShellOut reads its shell prefab and hit sound.
        /// </summary>
        private RaycastProjectile _nextProjectile;
        /// <summary>
        /// Cleared while a delayed shot is pending, so CanProcessCommand rejects fire until
        /// RayCastFire runs.
        /// </summary>
        private bool boltStay = true;
        private AgentHealth health;
        public void SetCurrentClip (int count) 
        {
            // Writes the count directly, with no bounds check.
            CurrentClip.CurrentCount = count;
        }

        public override bool CanProcessCommand(GearCommandFireWeapon command) 
        {
            return base.CanProcessCommand(command) && boltStay;
        } 

        public override void ProcessCommand(GearCommandFireWeapon command)
        {
            // Example: with fireRate 0.1 and the last shot 0.2 s ago, 0.2 > 0.15, so the delayed
            // path runs; a command 0.1 s after the last shot fires immediately. IgnoreFireSpeed
            // always takes the immediate path.
            if (!command.IgnoreFireSpeed && (Time.time - LastFireTime) > fireRate+0.05f)
            {
                boltStay = false;
                if (tirggerPrefab)
                {
                    // The trigger sound needs a loaded round, but the delayed RayCastFire still
                    // runs for an empty clip and then reports NoProjectile.
                    if (CurrentClip && CurrentClip.Projectile
                        && CurrentClip.CurrentCount > 0)
                    {
                        Instantiate(tirggerPrefab, transform);
                    }
                }
                StartCoroutine(WaitFire(triggerDelay, command));
            }
            else
            {
                RayCastFire(command);
            }
        }

        IEnumerator WaitFire(float delay,GearCommandFireWeapon command)
        {
            yield return new WaitForSeconds(delay);
            RayCastFire(command);
        }
        
        public virtual bool RayCastFire(GearCommandFireWeapon command) 
        { 
            // The shooter's health is looked up once from weaponMan and supplies the faction and
            // player flag handed to the projectile.
            if (!health)
            {
                health = weaponMan.GetComponent<AgentHealth>();
            }

            // Reset before any early return, so a delayed command that finds the clip empty still
            // reopens fire.
            boltStay = true;
            if(CurrentClip && CurrentClip.Projectile)
            { 
                if (CurrentClip.CurrentCount > 0)
                {
                    var instantiatedProjectile =
                        Instantiate(CurrentClip.Projectile, ProjectileSpawnPoint, Quaternion.identity,
                            TemporaryObjects._Transform);
                    _nextProjectile = instantiatedProjectile;
                     
                    // The spread rotation is applied to the unit vector from the spawn point to
                    // the driver's target position.
                    Vector3 dir = GetDirectionSpread() * (_RWeaponDriver.tryFireToPosition-ProjectileSpawnPoint).normalized;

                    if (Smoke) Instantiate(Smoke, ProjectileSpawnPoint, Quaternion.identity, null);
                    if (_RWeaponDriver && _RWeaponDriver._WeaponMan && _RWeaponDriver._WeaponMan.WeaponEvents.OnFire != null)
                    {
                        _RWeaponDriver._WeaponMan.WeaponEvents.OnFire(ProjectileSpawnPoint, dir);
                    }

                    // When Fire returns true, the shooter's own health takes the projectile's
                    // damage through SimpleDamage, and the rebound effect spawns on the weapon.
                    if (instantiatedProjectile.Fire(ProjectileSpawnPoint, dir, this, AgentWeaponProps.RWeaponProps.RayCBulletMask, health.faction, health.Player))
                    { 
                        health.SimpleDamage(instantiatedProjectile.damage);
                        if(GameManager.Instance.ReboundFx)
                            Instantiate(GameManager.Instance.ReboundFx,transform);
                    }

                    SetCurrentClip(CurrentClip.CurrentCount-1);

                    if(!Silenced)
                        PlayRandomSound(transform.position, Sounds.fireSoundPrefabs, transform.parent, PlayingAudioType.Weapon,_RWeaponDriver.AgentTransform.gameObject);
                    else
                        PlayRandomSound(transform.position, Sounds.silencedFirePrefabs, transform.parent, PlayingAudioType.Weapon,_RWeaponDriver.AgentTransform.gameObject);
                    
                    if (muzzleFlashPrefab && !Silenced)
                    {
                        muzzleFlashPrefab.SetActive(true);
                    }

                    AgentAnimator.SetTrigger(cap_Fire);


                    // Feeds the pause test in ProcessCommand that chooses between the delayed and
                    // immediate paths.
                    LastFireTime = Time.time;

                    base.ProcessCommand(command);
                    _RWeaponDriver.OnFire(SingleProjectile);
                    return true;
                }
                else
                { 
                    // Tells the driver the pull produced nothing, so it can react to an empty
                    // clip.
                    _RWeaponDriver.OnFire(NoProjectile);
                    return false;
                } 
                 
            }
            else
            {
                //Clip is not carrying any way to produce projectiles: (Grenade thrower is empty or missing it's weapon pickup gear weapon component.
                //Lazer gun is missing bullet clip.
                //Etc.
                return false;
            }
        }
         
        public void ShellOut(float _soundChance = 0.5f)
        {
            if (!_nextProjectile) return;
            // Each axis is picked independently between the min and max force, then rotated into
            // the shell point's frame.
            Vector3 dropvec = new Vector3(UnityEngine.Random.Range(EmptyShellMinForce.x,EmptyShellMaxForce.x),
                UnityEngine.Random.Range(EmptyShellMinForce.y,EmptyShellMaxForce.y),
                UnityEngine.Random.Range(EmptyShellMinForce.z,EmptyShellMaxForce.z));
            GameObject shell = Instantiate(_nextProjectile.EmptyShellPrefab, EmptyShellPoint.position, EmptyShellPoint.rotation,TemporaryObjects._Transform); 
            shell.GetComponent<Rigidbody>().AddForce(EmptyShellPoint.rotation*dropvec, ForceMode.Impulse);
            // Example: with a chance of 0.2, the hit sound plays when the random draw falls below
            // 0.2, about one shell in five.
            if (_nextProjectile.ShellHitSound && UnityEngine.Random.Range(0,1f) < _soundChance)
            {
                StartCoroutine(ShellSound(shell.transform, _nextProjectile.ShellHitSound));
            }
        }
        public IEnumerator ShellSound(Transform _shell, GameObject _shellHitSound)
        {
            // The delay is a fixed half second; the sound is parented to the shell, so it plays
            // wherever the shell is by then.
            yield return new WaitForSeconds(0.5f);
            Instantiate(_shellHitSound, _shell);
        }
    }
}
