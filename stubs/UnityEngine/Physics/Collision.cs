// Stand-in for the Unity engine, written from this project's callers.
namespace UnityEngine
{
    /// <summary>The other side of a contact, passed to OnCollisionEnter/Stay/Exit.</summary>
    public class Collision
    {
        public Collider collider { get; }
        public GameObject gameObject => collider.gameObject;

        internal Collision(Collider other) { collider = other; }
    }
}
