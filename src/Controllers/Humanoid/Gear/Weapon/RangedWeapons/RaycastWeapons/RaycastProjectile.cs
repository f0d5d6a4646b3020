/*
 * Fires hitscan bullets. For each slug it casts a ray from this object's position, optionally
 * jittered by spread, and sorts the hits nearest-first. ManageHits then walks the hits,
 * subtracting each surface's power loss from a running penetration power. It spawns a trail and
 * schedules impulse and damage through coroutines delayed by distance over bullet speed. Once
 * power is spent it plays effects backward along the path and stops. Fire returns the last slug's
 * result and attaches a Destroy component with a destroyTime of 5.
 */
using System.Collections;
using Assets.IntenseTPS.Scripts.Common;
using UnityEngine;

namespace Assets.IntenseTPS.Scripts.Controllers.Humanoid.Gear.Weapon.RangedWeapons.RaycastWeapons
{
	public class RaycastProjectile:Projectile
	{
		public int slugCount = 1;
		public float damage = 25f;
        [SerializeField]
		private float damageToArmour = 25f;
		[SerializeField]
		private float bulletSpeed = 600;
		[SerializeField]
		[Range(0, 1)]
		private float bulletPower = .1f;
		[SerializeField]
		private float maxBulletDistance = 200;
		[SerializeField]
		private float bulletForceToRigidbodys = 30;
		public float spread = 0;
		[SerializeField]
		private GameObject bulletTrailPrefab;
		[SerializeField]
		private GameObject emptyShellPrefab;
		public GameObject ShellHitSound;

		public GameObject EmptyShellPrefab
		{
			get
			{
				return emptyShellPrefab;
			}
		}

		public bool Fire(Vector3 spawnPoint,Vector3 bulletDir,RayCastWeaponBase _weapon,LayerMask _mask,Faction _self, bool _player = false)
		{
			bool hit = false;
			// When one damage value is 0, it takes the other: damage 0 with armour damage 25 makes
			// both 25.
			if (damage == 0)
				damage = damageToArmour;
			if (damageToArmour == 0)
				damageToArmour = damage;
            for(int i = 0; i < slugCount; i++)
            {
                RaycastHit[] hits;
                if(spread > 0)
                {
                    // Spread is scaled by 0.001 and added to each axis of bulletDir separately:
                    // spread 20 gives up to ±0.02 per axis.
                    float spreadPower = spread * 0.001f;
                    float spreadX = Random.Range(-spreadPower, spreadPower);
                    float spreadY = Random.Range(-spreadPower, spreadPower);
                    float spreadZ = Random.Range(-spreadPower, spreadPower);         
                    hits = Physics.RaycastAll(transform.position, bulletDir + new Vector3(spreadX, spreadY ,spreadZ), maxBulletDistance, _mask);
                } else
                    hits = Physics.RaycastAll(transform.position, bulletDir, maxBulletDistance, _mask);
                // hit is overwritten on every pass, so only the last slug's result is returned.
                hit = ManageHits(SortArray(hits), bulletPower, bulletDir
                    , bulletForceToRigidbodys, damage, damageToArmour, bulletSpeed, bulletTrailPrefab, spawnPoint, _mask, _self, _player );
            }
            gameObject.AddComponent<Destroy>().destroyTime = 5;
			return hit;
		}

		protected bool ManageHits(RaycastHit[] hits,float bulletPower,Vector3 bulletDirection, float forceToRigidBodys
            , float damage, float damageToArmour, float bulletSpeed, GameObject trailPrefab, Vector3 spawnPoint, LayerMask bulletMask, Faction self, bool player = false)
		{
			bool hit = false;
			// A miss still spawns a trail along the firing direction and returns false.
			if (hits.Length == 0)
			{
                if(trailPrefab)
                    Object.Instantiate(trailPrefab, spawnPoint, Quaternion.LookRotation(bulletDirection),TemporaryObjects._Transform);
                return hit;
			}
			int i = 0;
            Vector3 hitPoint = spawnPoint;
            GameObject bulletObject = null;
			// Clamped above zero so the force division in the damage call below never divides by
			// zero.
			bulletPower = bulletPower <= 0 ? .001f : bulletPower;
			float cPower = bulletPower;
            // Starts at 1 or more, and Lerp clamps its factor to 1, so the first surface always
            // gets full damage and force.
            float lastPower = Mathf.Max(cPower,1);
            foreach (RaycastHit h in hits)
			{
                float powerLoss = 0;
				float delay = 0;
				// hitPoint never moves from spawnPoint, so each delay is measured from the spawn
				// point: a hit 300 units away at speed 600 waits 0.5 s.
				delay = Vector3.Distance(hits[i].point, hitPoint) / bulletSpeed;
				powerLoss = EnvironmentTagDictionary.ApplyBulletFx(Vector3.Distance(h.point, hitPoint) / bulletSpeed, h.collider.tag, h.point, h.normal, h.transform);
				cPower -= powerLoss;
                if (trailPrefab)
                {
                    // Only one trail is spawned: at the last hit, or at the first surface that
                    // drives the power below zero, and aimed at that hit.
                    if (i == hits.Length - 1 || cPower < 0)
                    {
                        bulletObject = Object.Instantiate(trailPrefab, spawnPoint, Quaternion.LookRotation((h.point - spawnPoint).normalized), TemporaryObjects._Transform);
                    }
                }
                Rigidbody rb = h.collider.GetComponent<Rigidbody>();
				if (rb)
                    StartCoroutine(AddBulletForceToRigidbodys(rb, delay, Mathf.Lerp(0,forceToRigidBodys,lastPower), bulletDirection));
                DamageReceiver damageReceiver = h.collider.GetComponent<DamageReceiver>();
                if (damageReceiver)
                {
                   // When Iff rejects the target's faction, the method returns false at once, and
                   // no later surface gets effects, force or damage.
                   if(!GameManager.Iff(self, damageReceiver._agentHealth.faction, true))
                    {
                        return false;
                    }
                    // Damage falls from 100% to 35% as remaining power drops. With damage 25 and
                    // lastPower 0.05, dmg is 8.75 + 0.05 × 16.25 = 9.5625.
                    float dmg = Mathf.Lerp(damage * .35f, damage, lastPower);
                    float dtaMg = Mathf.Lerp(damageToArmour * .35f, damageToArmour, lastPower);
                    // A receiver with reboundDamage set takes no damage here but makes the method
                    // report a hit. On the first surface the force passed on is forceToRigidBodys
                    // × 1 / bulletPower, e.g. 30 / 0.1 = 300.
                    if (!damageReceiver._agentHealth.reboundDamage)
                        StartCoroutine(SendDamageDelayed(damageReceiver, hitPoint, delay, h.collider.gameObject, dmg, dtaMg, bulletDirection, 
                            h.point, forceToRigidBodys * lastPower / bulletPower, player));
					else
					    hit = true;
                }
				// The power left after this surface sets the damage and force factor for the next
				// one.
				lastPower = cPower;
				i++;
				if (cPower <= 0)
				{
					delay = Vector3.Distance(hits[i-1].point, hitPoint) / bulletSpeed;
					StartCoroutine(DestroyCoroutine(delay, bulletObject));
					if(i <= 0)
						break;
					// Casts back from the last surface reached to the first hit, so effects play
					// where the ray crosses surfaces in the reverse direction. A result of one hit
					// or fewer skips this.
					RaycastHit[] backHits = Physics.RaycastAll(hits[i-1].point,-bulletDirection, Vector3.Distance(hits[0].point, hits[i-1].point), bulletMask);
					if(backHits.Length <= 1)break;
					SortArray(backHits);
					foreach (RaycastHit th in backHits)
					{
						EnvironmentTagDictionary.ApplyBulletFx(Vector3.Distance(th.point, hitPoint) / bulletSpeed, th.collider.tag, th.point, th.normal, th.transform);
					}
					break;
				}
			}
			return hit;
		}
		public IEnumerator DestroyCoroutine(float waitForSecs, GameObject objToDestroy)
		{
			yield return new WaitForSeconds(waitForSecs);
			Destroy(objToDestroy);
		}

		public IEnumerator AddBulletForceToRigidbodys(Rigidbody rb, float waitForSecs, float force, Vector3 forceDir)
		{
			yield return new WaitForSeconds(waitForSecs);
			// The rigidbody may have been destroyed during the wait, so it is checked again.
			if(rb)
				rb.AddForce(forceDir.normalized * force, ForceMode.Impulse);
		}

		public  IEnumerator SendDamageDelayed(DamageReceiver rcv, Vector3 exitPos, float waitForSecs, GameObject goToTakeDamage, float damage,float damageToArmour, Vector3 direction,
			Vector3 hitPoint, float rbForcePower, bool player = false)
		{
			yield return new WaitForSeconds(waitForSecs);
			// Both the receiver and the target object are checked again after the wait. Only
			// player shots report the hit type and kill reward to the UI.
			if (goToTakeDamage && rcv)
			{
				int hitType = rcv.DealDamage(exitPos, damage, damageToArmour, DamageDealType.BulletToBody,direction , hitPoint, rbForcePower) ;
                if (player)
				{
                    MainUI.TargetHit(hitType, rcv._agentHealth.killreward);
				}
			}
		}

		/// <summary>
		/// Sorts in place by distance, nearest first, using a bubble sort, and returns the same
		/// array. Distances [5, 2, 9] become [2, 5, 9], and null is returned unchanged.
		/// </summary>
		protected static RaycastHit[] SortArray(RaycastHit[] hits)
		{
			RaycastHit hit;
			if (hits != null)
				for (int j = 0; j <= (hits.Length - 1); j++)
				{
					for (int k = 1; k <= (hits.Length - 1); k++)
					{
						if (hits[k - 1].distance > hits[k].distance)
						{
							hit = hits[k - 1];
							hits[k - 1] = hits[k];
							hits[k] = hit;
						}
					}
				}
			return hits;
		}
	}
}
