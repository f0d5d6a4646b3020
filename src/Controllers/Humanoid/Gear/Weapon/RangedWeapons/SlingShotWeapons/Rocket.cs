/*
 * Rocket or grenade projectile with two kinds of hit. It ignores collisions until
 * EnableRbProjectile marks it fired, and its fuze then arms at once or after fuzeActivateTime. A
 * collision before the fuze arms deals impactDamage to the touched agent and plays the impact
 * effects. After arming, a collision explodes it, damaging each agent found within explosionRadius
 * with linear falloff and pushing nearby rigidbodies. hasExploded lets only the first hit count,
 * and OnCollisionStay destroys the object only after an explosion.
 */
using System.Collections;
using Assets.IntenseTPS.Scripts.Common;
using UnityEngine;

namespace Assets.IntenseTPS.Scripts.Controllers.Humanoid.Gear.Weapon.RangedWeapons.SlingShotWeapons
{
    public class Rocket : RigidbodyProjectile 
    {
        public float impactDamage = 150;
        public float explosionDamage = 70;
        /// <summary>
        /// Within this distance of the blast, the damage factor stays at 1.
        /// </summary>
        public float maxDamageDistance = 0.3f; 
        public float explosionForce = 30; 
        public float explosionRadius = 3; 
        public float fuzeActivateTime = 0.2f;
        public GameObject impactFxPrefab;
        public GameObject explosionFxPrefab;
        public AudioSource impactSound; 
        public AudioSource explosionSound;
        public bool impactGrenade;
        public GameObject childShell;
        public GameObject childAfterBurner;
        private bool hasExploded;
        private bool fired;
        private bool fuzeActivate;
        private bool wast;
        private Vector3 exitPos;
        private Destroy destroy;

        private void Awake () 
        {
            destroy = GetComponent<Destroy>();
            // The spawn position, later passed to DealDamage for impact hits.
            exitPos = transform.position;
            // No explosion damage makes this an impact-only round: the fuze never arms, so every
            // hit takes the impact branch.
            if (explosionDamage <= 0)
            {
                impactGrenade = true;
            }
        }
        public override void EnableRbProjectile(Vector3 _transformDir, Faction _self, bool _player)
        {
            base.EnableRbProjectile(_transformDir, _self, _player);
            fired = true;
            destroy.enabled = true;
            if (childShell) childShell.SetActive(false);
            if (!impactGrenade)
            {
                // Zero arms the fuze immediately; any other value waits that many seconds in
                // FuzeAct.
                if (fuzeActivateTime == 0)
                    fuzeActivate = true;
                else 
                    StartCoroutine(FuzeAct(fuzeActivateTime));
            }
            if (childAfterBurner) childAfterBurner.SetActive(true);
        } 
        public override void DisableProjectile() 
        { 
            base.DisableProjectile();
            if (childAfterBurner) childAfterBurner.SetActive(false);
        }
        private void OnCollisionEnter (Collision other) 
        {
            // Collisions before EnableRbProjectile, and any after the first hit, are ignored.
            if (hasExploded || !fired) return;
            
            if (fuzeActivate == false)
            {
                // Marks an impact hit so that OnCollisionStay leaves the object in place.
                wast =true;
                // 撞击伤害
                AgentHealth agent = other.gameObject.GetComponent<AgentHealth>();
                // Damage is applied only when GameManager.Iff passes for the rocket's faction and
                // the target's.
                if (agent && GameManager.Iff(self, agent.faction, true)) 
                {
                    int hit = agent.DealDamage(exitPos,
                        other.gameObject.transform, 1, impactDamage, DamageDealType.BulletToBody, transform.forward,
                        transform.position,20);
                    // Only player shots report hits to the UI.
                    if(player)
                    {
                        MainUI.TargetHit(hit, agent.killreward);
                    }
                }

                // 触发爆炸
                hasExploded = true;

                if (impactFxPrefab)
                {                                                                        
                    Instantiate (impactFxPrefab, transform.position, transform.rotation);	
                }

                if (impactSound) 
                {
                    Instantiate (impactSound, transform.position, Quaternion.identity); 
                }

                if (GetComponent<AudioSource>())
                {
                    GetComponent<AudioSource>().Stop();
                } 
            }
            else 
            {
                // 触发爆炸
                hasExploded = true;

                if(explosionFxPrefab != null)
                { 
                    Instantiate (explosionFxPrefab, transform.position, Quaternion.identity);	
                }

                if (explosionSound != null) 
                {
                    Instantiate (explosionSound, transform.position, Quaternion.identity); 
                }

                if (GetComponent<AudioSource>())
                {
                    GetComponent<AudioSource>().Stop();
                }

                // 爆炸伤害
                Collider[] cols = Physics.OverlapSphere (transform.position, explosionRadius);
                // OverlapSphere gathers colliders whose bounds touch the sphere, so a collider's
                // centre can sit beyond explosionRadius.
                foreach (Collider col in cols) 
                {
                    AgentHealth agent = col.GetComponent<AgentHealth>();
                    if (agent && GameManager.Iff(self, agent.faction, true))
                    {
                        Vector3 backdir = (-transform.position + col.transform.position).normalized;
                        float distance = Vector3.Magnitude(transform.position - col.transform.position);
                        float factor;
                        if (distance < maxDamageDistance)
                        {
                            factor = 1f;
                        }
                        else 
                        {
                            // Linear falloff from maxDamageDistance to explosionRadius. With the
                            // defaults 0.3 and 3, a target at distance 1.65 gets factor 1 -
                            // 1.35/2.7 = 0.5, so damage 35 of 70.
                            factor = 1 - ((distance-maxDamageDistance) / (explosionRadius - maxDamageDistance));
                        }
                        float damage = explosionDamage * factor;
                        // Clamp for targets whose centre lies beyond the radius: at distance 3.3
                        // the factor is about -0.11, so the damage becomes 0.
                        if (damage < 0)
                            damage = 0;
                        // The last argument scales inversely with distance; with the default force
                        // of 30, a target 1.5 units away gets 20.
                        int hit = agent.DealDamage(backdir,
                            agent.gameObject.transform, 1f, damage, DamageDealType.Explosion, transform.forward,
                            transform.position,explosionForce/distance);
                        if(player)
                        { 
                            MainUI.TargetHit(hit, agent.killreward);
                        }
                    }
                    // Every rigidbody in range is pushed, whatever its faction.
                    Rigidbody rb = col.GetComponent<Rigidbody>();
                    if (rb != null) 
                    {
                        rb.AddExplosionForce (explosionForce, transform.position, explosionRadius, 1f,
                            ForceMode.Impulse);
                    }
                }
            } 
        } 
        IEnumerator FuzeAct(float Delay)
        {
            yield return new WaitForSeconds(Delay);
            // Reached only for rockets that are not impact grenades and have a nonzero fuze delay.
            fuzeActivate = true;
        }
        private void OnCollisionStay(Collision other)
        {
            if (hasExploded)
            {
                // Destroys the object only after an explosion; impact hits set wast and are left
                // alone here.
                if (!wast)
                    Destroy(gameObject);
            }
        }
    }
}
