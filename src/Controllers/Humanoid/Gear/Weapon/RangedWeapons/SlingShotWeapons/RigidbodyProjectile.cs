/*
 * A projectile fired as a physics body. EnableRbProjectile turns a held projectile into a flying
 * one and pushes it one frame later. DisableProjectile turns its physics off again, and EmptyShell
 * ejects a casing from the weapon's shell point with a random impulse.
 */
using System.Collections;
using Assets.IntenseTPS.Scripts.Common;
using UnityEngine;

namespace Assets.IntenseTPS.Scripts.Controllers.Humanoid.Gear.Weapon.RangedWeapons.SlingShotWeapons
{
    public abstract class RigidbodyProjectile : Projectile
    {
        public float projectileExitForce = 2000f;
        public GameObject EmptyShellPrefab;
        public GameObject ShellHitSound;
        [HideInInspector]
        public Faction self;
        [HideInInspector]
        public bool player;
        public virtual void EnableRbProjectile(Vector3 _transformDir, Faction _self,bool _player)
        {
            self = _self;
            player = _player;
            // The coroutine runs up to its first yield now and adds the force on the next frame.
            // By then this method has set the forward direction and made the body dynamic.
            StartCoroutine(AddForceNextFrame(projectileExitForce));
            transform.forward = _transformDir;

            if (GetComponent<Inventory.InventoryItemID>())
                Destroy(GetComponent<Inventory.InventoryItemID>());
            if (GetComponent<Rigidbody>())
            {
                GetComponent<Rigidbody>().isKinematic = false;
                GetComponent<Rigidbody>().collisionDetectionMode = CollisionDetectionMode.ContinuousDynamic;
            }
            if (GetComponent<Collider>()) GetComponent<Collider>().enabled = true;
        }

        public void EmptyShell(SlingShotWeaponBase _weapon)
        {

            if (_weapon.EmptyShellPoint && EmptyShellPrefab)
            {
                // Each axis of the impulse is drawn between the weapon's min and max force. The
                // result is rotated by the shell point's rotation, so those ranges apply in that
                // point's local frame.
                var doubleForceVec = new Vector3(
                    Random.Range(_weapon.EmptyShellMinForce.x, _weapon.EmptyShellMaxForce.x),
                    Random.Range(_weapon.EmptyShellMinForce.y, _weapon.EmptyShellMaxForce.y),
                    Random.Range(_weapon.EmptyShellMinForce.z, _weapon.EmptyShellMaxForce.z)
                    );
                var shell = Instantiate(EmptyShellPrefab, _weapon.EmptyShellPoint.position,
                    new Quaternion(), TemporaryObjects._Transform);
                shell.GetComponent<Rigidbody>().AddForce(_weapon.EmptyShellPoint.rotation * doubleForceVec, ForceMode.Impulse);
            }
        }
        public virtual void DisableProjectile()
        {

            if (GetComponent<Rigidbody>()) GetComponent<Rigidbody>().isKinematic = true;
            if (GetComponent<Collider>()) GetComponent<Collider>().enabled = false;
        }
        public IEnumerator AddForceNextFrame(float _exitForce)
        {
            yield return null;
            if (GetComponent<Rigidbody>())
                GetComponent<Rigidbody>().AddForce(transform.forward * _exitForce);
        }
        public IEnumerator ShellSound(Transform _shell)
        {
            // Spawns ShellHitSound as a child of the shell half a second after this coroutine
            // starts.
            yield return new WaitForSeconds(0.5f);
            Instantiate(ShellHitSound, _shell);
        }
    }

    /// <summary>
    /// A non-generic subclass, so that a Clip of RigidbodyProjectile can exist as an attachable
    /// component.
    /// </summary>
    public class RigidbodyProjectileClip : Clip<RigidbodyProjectile>
    {
    }
}
