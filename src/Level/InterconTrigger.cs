/*
 * Calls Use on its target Interconvertible whenever any collider enters this trigger, and draws a
 * line to that target when selected in the editor. Use ignores repeat calls once the target is
 * used.
 */
using UnityEngine;


namespace Assets.IntenseTPS.Scripts.Level
{
    public class InterconTrigger : MonoBehaviour
    {
        public Interconvertible target;
        public void OnTriggerEnter(Collider collider)
        {
            if (!target)
                return;

            target.Use();

        }

        public void OnDrawGizmosSelected()
        {
            if (target)
            {
                Gizmos.DrawLine(gameObject.transform.position, target.transform.position);
            }
        }
    }
}
