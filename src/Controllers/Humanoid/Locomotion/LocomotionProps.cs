/*
 * Serializable locomotion settings, exposed as read-only properties over inspector fields with
 * defaults. LocomotionProps pairs an ID with separate stand and crouch control settings.
 * LocomotionSpeedProps groups the physics, animation and nav-agent settings for one movement
 * speed, and its nav-agent part supplies the speed a NavMeshAgent follows.
 */
using UnityEngine;

namespace Assets.IntenseTPS.Scripts.Controllers.Humanoid.Locomotion
{
    public class LocomotionProps : LayeredManagerPropsScriptableObject
    {
        public LocomotionControlProps CrouchProps
        {
            get { return crouchProps; }
        }
        public LocomotionControlProps StandProps
        {
            get { return standProps; }
        }
        public string ID
        {
            get { return id; }
        }

        [SerializeField]
        private string id;
        [SerializeField]
        private LocomotionControlProps standProps;
        [SerializeField]
        private LocomotionControlProps crouchProps;
    }

    /// <summary>
    /// One asset per speed; the order modder reads NavAgent from the walk, run and sprint assets of
    /// the current height.
    /// </summary>
    public class LocomotionSpeedProps : LayeredManagerPropsScriptableObject
    {
        public LocomotionSpeedPhysicProps Physics
        {
            get { return physics; }
        }
        public LocomotionSpeedAnimationProps Animations
        {
            get { return animations; }
        }
        public LocomotionSpeedNavAgentProps NavAgent
        { 
            get { return navAgent; }
        }

        [SerializeField]
        private LocomotionSpeedPhysicProps physics;
        [SerializeField]
        private LocomotionSpeedAnimationProps animations;
        [SerializeField]
        private LocomotionSpeedNavAgentProps navAgent;
    }
    [System.Serializable]
    public class LocomotionSpeedNavAgentProps
    {
        /// <summary>
        /// Agent speed while this speed type is active; defaults to 2.
        /// </summary>
        public float NavAgentSpeed
        {
            get { return navAgentSpeed; }
        }

        [SerializeField]
        private float navAgentSpeed = 2;
    }
    [System.Serializable]
    public class LocomotionSpeedPhysicProps
    {
        public float FullSpeedDampTime
        {
            get
            {
                return fullSpeedDampTime;
            }
        }
        public float FullSpeed
        {
            get
            {
                return fullSpeed;
            }
        }
        public float StopDampTime
        {
            get
            {
                return stopDampTime;
            }
        }
        public AnimationCurve MoveDirectionDampTime
        {
            get
            {
                return moveDirectionDampTime;
            }
        }
        public float MaxTurnDampTime
        {
            get
            {
                return maxTurnDampTime;
            }
        }
        public float TurnDamperMoveDirEffector
        {
            get
            {
                return turnDamperMoveDirEffector;
            }
        }

        [SerializeField] private float fullSpeedDampTime = .1f;
        [SerializeField] private float fullSpeed = 5f;
        [SerializeField] private float stopDampTime = .1f;
        /// <summary>
        /// Defaults to a curve that eases from 0.01 at time 0 up to 0.25 at time 1.
        /// </summary>
        [SerializeField] private AnimationCurve moveDirectionDampTime = AnimationCurve.EaseInOut(0, 0.01f, 1, 0.25f);
        [SerializeField] private float maxTurnDampTime = 1f;
        /// <summary>
        /// Range only limits the inspector slider; code that reads the value gets whatever is
        /// stored.
        /// </summary>
        [SerializeField, Range(0f, 1f)]
        private float turnDamperMoveDirEffector = 0.30f;
    }
    [System.Serializable]
    public class LocomotionSpeedAnimationProps
    {
        public float SpeedParam
        {
            get
            {
                return speedParam;
            }
        }
        public float VelocityParamsDampTime
        {
            get
            {
                return velocityParamsDampTime;
            }
        }
        public AnimationCurve TakeOffLocomCycleOffset
        {
            get { return takeOffLocomOffset; }
        }
        public AnimationCurve PlantTurnToLocomOffSet
        {
            get { return plantTurnToLocomOffSet; }
        }
        public AnimationCurve LocomotionSpeed
        {
            get { return locomotionSpeed; }
        }
        public float MinPlantTurnAngle
        {
            get { return minPlantTurnAngle; }
        }
        /// <summary>
        /// True only when MinPlantTurnAngle exceeds 0.99, so the default 50 gives true and 0 gives
        /// false.
        /// </summary>
        public bool HasPlantTurn
        {
            get { return minPlantTurnAngle > 0.99f ? true : false; }
        }

        /// <summary>
        /// The Range attributes on these fields bound inspector edits only.
        /// </summary>
        [SerializeField, Range(0.2f, 2f)]
        private float speedParam = 0.5f;
        [SerializeField, Range(0, 0.5f)]
        private float velocityParamsDampTime = 0.1f;
        /// <summary>
        /// Both offset curves default to a flat 0 from time 0 to 1.
        /// </summary>
        [SerializeField]
        private AnimationCurve takeOffLocomOffset = AnimationCurve.Linear(0, 0, 1, 0);
        [SerializeField]
        private AnimationCurve plantTurnToLocomOffSet = AnimationCurve.Linear(0, 0, 1, 0);
        [SerializeField, Range(0f, 180f)]
        private float minPlantTurnAngle = 50f;
        /// <summary>
        /// Defaults to a flat 0.9 from time 0 to 1.
        /// </summary>
        [SerializeField]
        private AnimationCurve locomotionSpeed = AnimationCurve.Linear(0, 0.9f, 1, 0.9f);
    }
}
