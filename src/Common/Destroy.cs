using UnityEngine;

namespace Assets.IntenseTPS.Scripts.Common
{
    /// <summary>
    /// Destroys its GameObject destroyTime seconds after it first runs. Callers set destroyTime
    /// right after AddComponent, and a prefab may carry it disabled until it is enabled.
    /// </summary>
    public class Destroy : MonoBehaviour
    {
        public float destroyTime = 5;

        private void Start()
        {
            Destroy(gameObject, destroyTime);
        }
    }
}
