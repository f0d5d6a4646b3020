// Stand-in for the Unity engine, written from this project's callers.
namespace UnityEngine
{
    /// <summary>What a ray or sphere cast hit.</summary>
    public struct RaycastHit
    {
        public Vector3 point;
        public Vector3 normal;
        public float distance;
        public Collider collider;

        public Transform transform
        {
            get
            {
                if (!collider) return null;
                Rigidbody body = collider.Body;
                return body ? body.transform : collider.transform;
            }
        }
    }
}
