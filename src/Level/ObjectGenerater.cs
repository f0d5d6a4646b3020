/*
 * Interactable base for spawners: the first Use may start music and then calls the virtual Invoke
 * at once and every InvokeDelay seconds via InvokeRepeating; subclasses fill Invoke and spawn
 * through the two helpers.
 */
using UnityEngine;

using Assets.IntenseTPS.Scripts.Common;
using Assets.IntenseTPS.Scripts.Controllers.Humanoid.Gear.Weapon.RangedWeapons;
using Assets.IntenseTPS.Scripts.Inventory;

namespace Assets.IntenseTPS.Scripts.Level
{
    public class ObjectGenerater : Interconvertible {

		public int MaxCount;
		[HideInInspector] public int ObjectCount;

        public float InvokeDelay = 0.5f;
        /// <summary>
        /// Rotation given to everything both helpers spawn.
        /// </summary>
        [HideInInspector] public Quaternion B;

        public override void Start()
        {
            base.Start();
        }

        public override void Use()
        {
            // uesed stays set, so later calls never start a second repeat.
            if (uesed)
            { return; }

            if (Bgm)
            {
                MainUI.Bgm(Bgm, false);
            }

            uesed = true;

            // InvokeRepeating looks the method up by this string, which must stay equal to the
            // name of Invoke.
            InvokeRepeating("Invoke", 0, InvokeDelay);
        }

        public virtual void Invoke()
        {
           
        }

        /// <summary>
        /// Splits the full gun ID into an item id and a gun id, spawns that item at Pt, gives it a
        /// Destroy timer of twice deadAgentDestroyTime and assigns the gun id.
        /// </summary>
        public void InstantiateGun(string _fullID, Vector3 Pt)
        {
            int id;
            string gunId;
            MainUI.GetItemIDFormGunID(_fullID, out id, out gunId);

            GameObject weapon = Instantiate(ItemPrefabDictionary.GetItemFromDictionary(id).gameObject, Pt, B);
            Destroy destroy = weapon.AddComponent<Destroy>();
            destroy.destroyTime = GameManager.deadAgentDestroyTime * 2;
            RangedWeapon rw = weapon.GetComponent<RangedWeapon>();
            rw.GunID = gunId;
            rw.SetInt(false);
        }

        public virtual void SetComponents(GameObject go, Vector3 Pt)
		{
			GameObject thing = Instantiate (go, Pt,B,gameObject.transform);
            Destroy destroy = thing.AddComponent<Destroy>();
            destroy.destroyTime = GameManager.deadAgentDestroyTime * 2;
			// Replaces B with a random yaw and zero pitch and roll.
			thing.transform.eulerAngles = new Vector3 (0, Random.Range (0f, 360f), 0);

			Collider tCollider = thing.GetComponent<Collider> ();
			Rigidbody tRigidbody = thing.GetComponent<Rigidbody> ();
			// Re-enables the collider and physics on the copy if they exist.
			if (tCollider) 
			{
				tCollider.enabled = true;
			}

			if (tRigidbody) 
			{
				tRigidbody.isKinematic = false;
			}

		}

	}
}
