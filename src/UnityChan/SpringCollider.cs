/*
 * Draws this object's radius as a green wire sphere while it is selected in the editor.
 */
namespace UnityChan
{
    using UnityEngine;

    public class SpringCollider : MonoBehaviour
    {
        public float radius = 0.5f;
        void OnDrawGizmosSelected()
        {
            Gizmos.color = Color.green;
            Gizmos.DrawWireSphere(transform.position, radius);
        }
    }
}
