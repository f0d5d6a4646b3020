/*
 * Implements an explosive sling throwable that acts only once it is a thrown clone. A fuse counts
 * down from explosionTimer each frame, and Update or a collision calls Explode, which fires on a
 * collision, on an expired fuse or on demand. An explosion spawns effects and sound, damages
 * AgentHealth components in range with distance falloff, pushes rigidbodies and shortens the fuse
 * of nearby frag grenades to chain them. Sticky grenades freeze their rigidbody on contact.
 */
using System;
using Assets.IntenseTPS.Scripts.AI;
using Assets.IntenseTPS.Scripts.Audio;
using Assets.IntenseTPS.Scripts.Common;
using UnityEngine;

namespace Assets.IntenseTPS.Scripts.Controllers.Humanoid.Gear.Throwable.SlingThrowables
{
    public class FragGrenade : SlingThrowable
    {
        public override ThrowableType ThrowableType
        {
            get { return ThrowableType.Explosive; }
        }

        public bool canExplodeOtherBombs = true;
        public bool canExplodeByOtherBombs = true;
        public float otherFragMinExplodeTime = 0.05f;
        public float otherFragMaxExplodeTime = 0.3f;

        /// <summary>
        /// When set, any collision passed to Explode makes this body kinematic, so the grenade
        /// stays where it hit.
        /// </summary>
        public bool isSticky;

        public bool explodesOnCollision = true;
        public float explosionTimer = 10f;
        public bool destroyOnExplosion = true;
        public float explosionForce = 30f;
        public float explosionMultiplier = 1f;
        public float explosionRadius = 3f;
        public float explosionDamage = 70f;
        public float maxDamageDistance = 0.3f;
        public GameObject explosionFx;

        [NonSerialized]
        public float _tempTimer;//<- Becomes Lesser After Other Frag An Explosion Nearby
        [NonSerialized]
        public bool timerAlreadySet;

        private bool exploded = false;
        private bool pinPulled = false;

        protected override void Start()
        {
            _tempTimer = explosionTimer;

            // Only the thrown clone starts its fuse; the held instance keeps the full timer.
            if (IsThrownClone)
                pinPulled = true;
        }

        protected override void Update()
        {
            if (pinPulled)
                _tempTimer -= Time.deltaTime;

            // Destruction comes one frame after the explosion, since exploded is set inside
            // Explode after this check has run.
            if (exploded && destroyOnExplosion)
                Destroy(gameObject);

            if (exploded)
                return;

            // Polling with no collision lets the fuse trigger the explosion once _tempTimer drops
            // below zero.
            if (IsThrownClone)
                Explode(null);
        }
        protected override void OnCollisionEnter(Collision other)
        {
            if (exploded)
                return;
            MonoBasedInventoryGear.PlayRandomSound(ttransform.position, Sounds.collisions, null, PlayingAudioType.Explosion, GearOwner);
            Explode(other);
        }
        protected override void OnCollisionStay(Collision other)
        {
            if (exploded)
                return;
            Explode(other);
        }

        public void Explode(Collision other, bool explodeNow = false)
        {
            if (!IsThrownClone)
                return;
            // Fires when a collision is given and explodesOnCollision is set, when the fuse has
            // run out, or when explodeNow is passed; otherwise only the sticky handling below
            // runs.
            if ((other != null && explodesOnCollision || _tempTimer < 0) || explodeNow)
            {
                exploded = true;

                if (OnExplode != null)
                    OnExplode.Invoke();

                if (explosionFx)
                    Instantiate(explosionFx, ttransform.position, Quaternion.identity);

                MonoBasedInventoryGear.PlayRandomSound(ttransform.position, Sounds.explosions, null, PlayingAudioType.Explosion, GearOwner);

                if (explosionDamage > 0)
                {
                    Collider[] targetsAround = Physics.OverlapSphere(ttransform.position, explosionRadius);
                    foreach (Collider target in targetsAround)
                    {
                        AgentHealth health = target.GetComponent<AgentHealth>();
                        // Only health components for which GameManager.Iff returns true for self
                        // and the target's faction take damage.
                        if (health && GameManager.Iff(self, health.faction))
                        {
                            Vector3 direction = (-ttransform.position + target.transform.position).normalized;
                            float dist = Vector3.Magnitude(ttransform.position - target.transform.position);

                            // Damage is full inside maxDamageDistance and falls linearly to zero
                            // at explosionRadius; with 0.3 and 3, a target 1.65 away gets 1 - 1.35
                            // / 2.7 = 0.5, so 70 damage becomes 35.
                            float distFactor;
                            if (dist < maxDamageDistance)
                                distFactor = 1f;
                            else
                                distFactor = 1f - (dist - maxDamageDistance) / (explosionRadius - maxDamageDistance);

                            float damage = explosionDamage * distFactor;

                            // A collider reported by OverlapSphere whose centre lies beyond the
                            // radius gives a negative factor, which is clamped here to no damage.
                            if (damage < 0)
                                damage = 0;

                            // The force argument grows as the target gets closer: explosionForce
                            // divided by the distance.
                            int hitId = health.DealDamage(direction, health.gameObject.transform, 1, damage, DamageDealType.Explosion, ttransform.forward, ttransform.position, (explosionForce / dist));
                            if (player)
                            {
                                MainUI.TargetHit(hitId, health.killreward);
                            }
                        }

                        Rigidbody exb = target.GetComponent<Rigidbody>();
                        if (exb)
                        {
                            exb.AddExplosionForce(explosionForce * explosionMultiplier, ttransform.position, 10f * explosionMultiplier, 1f * explosionMultiplier, ForceMode.Impulse);
                        }

                        FragGrenade frag = target.GetComponent<FragGrenade>();
                        // Skipped when the other grenade has timerAlreadySet or when either side
                        // disallows chaining.
                        if (frag && !frag.timerAlreadySet && canExplodeOtherBombs && frag.canExplodeByOtherBombs)
                        {
                            if (!frag.exploded)
                            {
                                // The chain delay scales from min to max with distance; with 0.05,
                                // 0.3 and radius 3, a frag 1.5 away gets 0.175 s, and the next
                                // line only ever shortens its fuse.
                                float chainExplodeTime = otherFragMinExplodeTime + (otherFragMaxExplodeTime - otherFragMinExplodeTime) * Vector3.Distance(ttransform.position, target.transform.position) / explosionRadius;
                                frag._tempTimer = chainExplodeTime < frag._tempTimer ? chainExplodeTime : frag._tempTimer;
                            }
                        }
                    }
                }
            }
            if (other != null)
            {
                if (isSticky)
                {
                    Rigidbody r = GetComponent<Rigidbody>();
                    r.isKinematic = true;
                }
            }
        }
    }
}
