/*
 * Serializable data holder exposing a collider, a center position and a float through read-only
 * properties; it has no behavior of its own.
 */
using UnityEngine;	
 
namespace Assets.IntenseTPS.Scripts.Common
{
    [System.Serializable]
    public class AIVisionCheck
    {
        [SerializeField]
        Vector3 centerPos;
        [SerializeField]
        Collider collider;
        [SerializeField]
        private float vol;

        public Collider Collider { get { return collider; } }
        public Vector3 CenterPos { get { return centerPos; } }
        public float Vol { get { return vol; } }
    }
}
