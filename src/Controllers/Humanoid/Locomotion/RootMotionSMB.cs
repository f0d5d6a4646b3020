using UnityEngine;

namespace Assets.IntenseTPS.Scripts.Controllers.Humanoid.Locomotion
{
    /// <summary>
    /// Placed on the states whose animation moves the character. LocomotionManager takes
    /// OnAnimatorMove, so in these states this moves the character's Rigidbody by the root motion.
    /// </summary>
    public class RootMotionSMB : StateMachineBehaviour
    {
        private Rigidbody rb;

        public void Init(Animator animator)
        {
            rb = animator.GetComponent<Rigidbody>();
        }

        public override void OnStateMove(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            if (rb)
            {
                rb.MovePosition(rb.position + animator.deltaPosition);
                rb.MoveRotation(rb.rotation * animator.deltaRotation);
            }
        }
    }
}
