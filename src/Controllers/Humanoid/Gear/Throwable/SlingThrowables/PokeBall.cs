/*
 * Implements a sling throwable that, once thrown, spawns the deployment prefab at its position on
 * a collision, when its timer expires or on demand. It plays the explosion sound when it deploys
 * and destroys itself on the next Update. The held instance never deploys, because Deploy returns
 * unless this is a thrown clone.
 */
using Assets.IntenseTPS.Scripts.AI;
using Assets.IntenseTPS.Scripts.Audio;
using UnityEngine;

namespace Assets.IntenseTPS.Scripts.Controllers.Humanoid.Gear.Throwable.SlingThrowables
{
    public class PokeBall : SlingThrowable
    {
        public override ThrowableType ThrowableType
        {
            get { return ThrowableType.None; }
        }
        public GameObject deployment;
        public float deployTimer = 10f;
        public bool deployOnCollision = true;

        private bool pinPulled = false;
        private bool exploded = false;

        [System.NonSerialized]
        public float _tempTimer;

        protected override void Start()
        {
            _tempTimer = deployTimer;

            // Only the thrown clone starts counting down from deployTimer.
            if (IsThrownClone)
                pinPulled = true;
        }

        protected override void Update()
        {
            if (pinPulled)
                _tempTimer -= Time.deltaTime;

            if (exploded)
            {
                // Removal is unconditional here, unlike FragGrenade, which checks
                // destroyOnExplosion first.
                Destroy(gameObject);
                return;
            }

            // Called every frame with no collision, so an expired timer alone can deploy.
            if (IsThrownClone)
                Deploy(null);
        }
        protected override void OnCollisionEnter(Collision other)
        {
            if (exploded)
                return;
            MonoBasedInventoryGear.PlayRandomSound(ttransform.position, Sounds.collisions, null, PlayingAudioType.Explosion, GearOwner);
            Deploy(other);
        }
        protected override void OnCollisionStay(Collision other)
        {
            if (exploded)
                return;
            Deploy(other);
        }
        public void Deploy(Collision other, bool explodeNow = false)
        {
            if (!IsThrownClone)
                return;
            // Same trigger rule as FragGrenade.Explode: a collision with deployOnCollision set, a
            // timer below zero, or explodeNow.
            if ((other != null && deployOnCollision || _tempTimer < 0) || explodeNow)
            {
                exploded = true;
                if (deployment)
                {
                    Instantiate(deployment, ttransform.position, new Quaternion());
                    MonoBasedInventoryGear.PlayRandomSound(ttransform.position, Sounds.explosions, null, PlayingAudioType.Explosion, GearOwner);
                }
            }
        }
    }
}
