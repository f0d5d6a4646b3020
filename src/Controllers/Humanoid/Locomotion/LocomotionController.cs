/*
 * Holds the settings a locomotion manager reads from one layered controller. They cover permission
 * flags for moving, standing, crouching, running and sprinting, optional overrides of the move and
 * turn directions, turn-target references, and the props asset the controller was built with. The
 * constructor starts from a permissive default with no overrides.
 */
using System;
using UnityEngine;

namespace Assets.IntenseTPS.Scripts.Controllers.Humanoid.Locomotion
{
    public class LocomotionController
    {
        public bool OnlySmoothIdleTurn { get; set; }
        public bool OverrideTurnToDir { get; set; }
        public Vector3 OverriddenTurnToDir { get; set; }
        public Transform TurnToTransform { get; set; } //If TurnedMovement true, Turning happens with this reference.
        public Vector3 TurnToPosition { get; set; } //If TurnedMovement and TurnToTransform both false, Turning happens with this position reference..
        public bool TurnedMovement { get; set; } //Only active if TurnToTransform have a value.
        public bool CanCrouch { get; set; }
        public bool CanStand { get; set; }
        public bool CanMove { get; set; }
        public bool DisableSprint { get; set; }
        public bool DisableRun { get; set; }
        public float AdditionalTurnAngle { get; set; }
        public bool OverrideWorldMoveDir { get; set; }
        public Vector3 OverriddenWorldMoveDir { get; set; }
        public Action OnCrouchSet { get; set; }
        public LocomotionProps SerializedProps { get; set; }
        public bool UseIsolatedCrouch { get; set; }
        /// <summary>
        /// Every assignment invokes OnCrouchSet when it is set, even one that leaves the value
        /// unchanged.
        /// </summary>
        public bool IsCrouching
        {
            get
            {
                return this.isCrouching;
            }

            set
            {
                this.isCrouching = value;

                if (this.OnCrouchSet != null)
                {
                    this.OnCrouchSet();
                }
            }
        }


        private bool isCrouching;

        /// <summary>
        /// The turn and override vectors stay zero and TurnToTransform stays null until a caller
        /// sets them.
        /// </summary>
        public LocomotionController(LocomotionProps _props)
        {
            SerializedProps = _props;
            CanMove = true;
            CanStand = true;
            CanCrouch = true;
            DisableRun = false;
            DisableSprint = false;
            OverrideWorldMoveDir = false;
            OverrideTurnToDir = false;
            UseIsolatedCrouch = false;
            OnlySmoothIdleTurn = false;
        }
    }
}
