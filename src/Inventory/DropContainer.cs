/*
 * Exposes a container prefab and a count threshold as read-only values. Awake removes the
 * component from any live instance as soon as it wakes, so only the prefab asset keeps these
 * values readable.
 */
using UnityEngine;

namespace Assets.IntenseTPS.Scripts.Inventory
{
    public class DropContainer : MonoBehaviour
    {
        [SerializeField] private GameObject containerPrefab;
        [SerializeField] private int useContainerIfMoreThan;

        public GameObject ContainerPrefab
        {
            get { return containerPrefab; }
        }

        public int UseContainerIfMoreThan
        {
            get { return useContainerIfMoreThan; }
        }

        void Awake()
        {
            Destroy(this);
        }
    }
}
