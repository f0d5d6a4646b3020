using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.IntenseTPS.Scripts.Common
{
    /// <summary>
    /// The bullet effect of each surface tag and the bullet power that the surface takes. A tag with
    /// no entry, or no dictionary in the scene, shows nothing and stops the bullet.
    /// </summary>
    public class EnvironmentTagDictionary : MonoBehaviour
    {
        [System.Serializable]
        public class TagBulletFx
        {
            public string tag;
            public GameObject bulletFx;
            public float powerLoss = 1;
        }

        public List<TagBulletFx> tagBulletFxs = new List<TagBulletFx>();

        private static EnvironmentTagDictionary instance;

        private void Awake()
        {
            instance = this;
        }

        /// <summary>
        /// The effect appears at the hit point after delay, facing along the normal, as a child of
        /// the hit transform. Returns the power that the surface takes from the bullet.
        /// </summary>
        public static float ApplyBulletFx(float _delay, string _tag, Vector3 _point, Vector3 _normal, Transform _hitTransform)
        {
            if (!instance)
            {
                return 1;
            }

            TagBulletFx entry = instance.tagBulletFxs.Find(x => x.tag == _tag);
            if (entry == null)
            {
                return 1;
            }

            if (entry.bulletFx)
            {
                instance.StartCoroutine(instance.SpawnFx(_delay, entry.bulletFx, _point, _normal, _hitTransform));
            }
            return entry.powerLoss;
        }

        private IEnumerator SpawnFx(float _delay, GameObject _fx, Vector3 _point, Vector3 _normal, Transform _hitTransform)
        {
            yield return new WaitForSeconds(_delay);
            if (_hitTransform)
            {
                Instantiate(_fx, _point, Quaternion.LookRotation(_normal), _hitTransform);
            }
        }
    }
}
