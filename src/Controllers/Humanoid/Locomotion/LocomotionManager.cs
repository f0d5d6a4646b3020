/*
 * Drives a humanoid's ground movement by pairing Animator state callbacks with Rigidbody velocity
 * and rotation. On each OnAnimatorMove, Move reads a world move direction, finds the signed turn
 * angle, and picks speed and damping values from the active stand or crouch props and a speed
 * tier. It then stores a horizontal velocity that FixedUpdate applies to the Rigidbody.
 * OnStateEnter and OnStateUpdate match the Idle, Idle Turn, Take Off, Locomotion and Plant Turn
 * states and write velocity, speed, angle, cycle-offset and trigger parameters back to the
 * animator. The two paths share turnAngleTarget, currentTurnToDir and _rbRelativeMoveParams, and
 * GetTurnAngleTarget is re-run before each use so the angle matches the current frame. The
 * IsCrouching setter picks the height props every other calculation reads, so it must have run
 * (Awake does this) before any movement code.
 */
using Assets.IntenseTPS.Scripts.Common;
using Assets.IntenseTPS.Scripts.Other;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
namespace Assets.IntenseTPS.Scripts.Controllers.Humanoid.Locomotion
{
    /// <summary>
    /// Uses controller, DefController, animator and LayersController together with the StartUp and
    /// state-callback hooks, all of which come from the generic base; controller is the
    /// LocomotionController whose flags gate moving, crouching and turning.
    /// </summary>
    public class LocomotionManager : LayeredManagerBaseHaveSmbUpdater<LocomotionController>
    {
		[Space]
		public AudioSource trunSound;
		public AudioSource sprintOverSound;
		/// <summary>
		/// When assigned, CheckForSound runs on every state update and flips its energyRuning flag
		/// as the character enters or leaves the Sprint tier.
		/// </summary>
		public GroundedManager groundedManager;

		/// <summary>
		/// Scales only the moving velocity in Move; the stopping branch writes its velocity without
		/// it.
		/// </summary>
		[HideInInspector] public float speedMuit = 1;
		/// <summary>
		/// Added to the measured horizontal speed to form ApproximateRbMagnitude. Example: with
		/// walk FullSpeed 2, a measured 1.99 becomes 1.991, which is not below the 1.985 walk
		/// threshold.
		/// </summary>
		[SerializeField] private float frictionSpeedLoss = 0.001f;
		/// <summary>
		/// WorldMoveDir is the turn target when movement is not turned and also gates _shouldMove;
		/// WorldMoveDirRaw is the target that cWorldMoveDir is smoothed toward.
		/// </summary>
		private Vector3 WorldMoveDir,WorldMoveDirRaw;
		/// <summary>
		/// While true, the Speed and LocomotionSpeedMultiplier animator params are driven to 0
		/// instead of their computed values.
		/// </summary>
		public bool noSpeed=true;
		private Rigidbody rb;
		public Vector3 RbVelocityNoY => new Vector3(rb.velocity.x, 0, rb.velocity.z);
		public Vector2 RbVelocityXZ => new Vector2(rb.velocity.x, rb.velocity.z);
		public float Rb_H_Magnitude => RbVelocityXZ.magnitude;
        public LocomSpeedType TryMoveSpeedType
        {
            get => tryMoveSpeedType;
            set { tryMoveSpeedType = value;}
        }
		public float ApproximateRbMagnitude => Rb_H_Magnitude + frictionSpeedLoss;
		/// <summary>
		/// The tier that the requested type and the actual speed give together, using the same rule
		/// the movement and animator code use.
		/// </summary>
		public LocomSpeedType CurrentSpeedType => GetRelativeSpeedType(TryMoveSpeedType, ApproximateRbMagnitude, cLocomHeightProps);
		/// <summary>
		/// Reads the animator's Grounded parameter, so whatever writes that parameter decides
		/// grounding here.
		/// </summary>
		public bool IsGrounded => animator.GetBool(param_Grounded);
        public bool IsKick => animator.GetBool(param_Kick);
        /// <summary>
        /// Remembers the tier last reported to groundedManager, so energyRuning is written only
        /// when Sprint starts or ends.
        /// </summary>
        [HideInInspector] public bool inSprint = false;
        /// <summary>
        /// Resolves a crouch request against CanStand and CanCrouch, picks the matching height
        /// props, writes LocomotionStyle, mirrors the result to other layers and raises the crouch
        /// event. Example: a stand request while crouched and CanStand false keeps the character
        /// crouched.
        /// </summary>
        public bool IsCrouching { get => isCrouching; set {

				// With no CrouchProps, an already-standing character returns early with no
				// animator write or event. Otherwise the request becomes a stand; on the first
				// call from Awake the props are still null, so this path stands.
				if (!controller.SerializedProps.CrouchProps)
				{
					if (cLocomHeightProps == controller.SerializedProps.StandProps)
						return;
					else value = false; // Agr Stand se Crouch Karne 0 Cos Props on ho gye to animation Dista Nhi Hai to directly False Set Kr do
				}
                if (!value && controller.CanStand) // false hoga to stand hoga
                {
                    isCrouching = false;
                    cLocomHeightProps = controller.SerializedProps.StandProps;
                }
                else if (value && controller.CanCrouch) // true hoga to crouch hoga
                {
                    isCrouching = true;
                    cLocomHeightProps = controller.SerializedProps.CrouchProps;
                }
                else // yaha toh dono matlab stand crouch false honge mean stand mai  to crouch false if standing force crouch else standing
                {
                    // Neither transition is allowed, so the current posture is kept and its props
                    // are reapplied.
                    if(isCrouching) // Agr crouch kia hai, Stand mai Eligible Nhi toh crouching mai this assures
                    {
                        value = true;
                        cLocomHeightProps = controller.SerializedProps.CrouchProps;
                    }
                    else // Eligible Nhi crouching mai toh Standing Force kro yar
                    {
                        value = false;
                        cLocomHeightProps = controller.SerializedProps.StandProps;

                    }

				}
				// The first two branches already agree with value; this line matters for the
				// forced cases, where value was overwritten.
				isCrouching = value;
				animator.SetInteger(param_LocomStyle, cLocomHeightProps.AnimatorLocomotionStyleParam);

                // Unless crouching is isolated, every layer value other than
                // LayersController.LastValue gets the same crouch state.
                if (!controller.UseIsolatedCrouch)
                {
					foreach (var layer in LayersController.Layers)
						if (layer.Value != LayersController.LastValue)
							layer.Value.IsCrouching = isCrouching;
                }
				// Fires on every call that gets past the CrouchProps check, even when the posture
				// did not change.
				_OnCrouchOrStandIsCrouching?.Invoke(isCrouching);
			} }
        /// <summary>
        /// Serialized so the inspector can set the starting posture; Awake pushes it through the
        /// setter.
        /// </summary>
        [UnityEngine.SerializeField]private bool isCrouching = false;
		public System.Action<bool> _OnCrouchOrStandIsCrouching {get; set;}
		public System.Action _OnLocomotionMoveDone { get; set; }
		public System.Action OnBeforeUpdate { get; set; }
		/// <summary>
		/// Asked by Move each frame for the world move direction; when it is null or the controller
		/// overrides the direction, OverriddenWorldMoveDir is used instead.
		/// </summary>
		public OnMoveEnterGetDir OnGetWorldMoveDirections { get; set; }
		public delegate void OnMoveEnterGetDir(out Vector3 worldMoveDir, out Vector3 worldMoveDirRaw);
        #region Locomotion Animator Hashs
        /// <summary>
        /// Input magnitude above this starts movement and below it stops movement.
        /// </summary>
        private static readonly float c_inputTakeMinOff = 0.000001f;
        /// <summary>
        /// Subtracted from a tier's FullSpeed so that a speed just short of full still counts as
        /// reaching that tier.
        /// </summary>
        private static readonly float _curSpeedErrorMargin = 0.015f;
        /// <summary>
        /// State hashes are compared with shortNameHash and transition hashes with layer 0's
        /// transition nameHash, so they must match the controller's names exactly.
        /// </summary>
        private static readonly int state_Locomotion = Animator.StringToHash("Locomotion");
        private static readonly int state_Idle = Animator.StringToHash("Idle");
        private static readonly int state_TakeOff = Animator.StringToHash("Take Off");
        private static readonly int state_PlantTurn = Animator.StringToHash("Plant Turn");
        private static readonly int state_IdleTurn = Animator.StringToHash("Idle Turn");
        private static readonly int param_VelX = Animator.StringToHash("VelX");
        private static readonly int param_VelY = Animator.StringToHash("VelY");
        private static readonly int param_Angle = Animator.StringToHash("Angle");
        private static readonly int param_LastRbMagnitudeSet = Animator.StringToHash("LastRbMagnitudeSet");
        private static readonly int param_CancelTurn = Animator.StringToHash("CancelTurn");
        private static readonly int param_Speed = Animator.StringToHash("Speed");
        private static readonly int param_LocomotionSpeedMultiplier = Animator.StringToHash("LocomotionSpeedMultiplier");
        private static readonly int param_QuickTurn = Animator.StringToHash("QuickTurn");
        private static readonly int transition_TakeOffToLocomotion = Animator.StringToHash("Take Off -> Locomotion");
        private static readonly int transition_PlantTurnToLocomotion = Animator.StringToHash("Plant Turn -> Locomotion");
        private static readonly int transition_LocomotionToPlantTurn = Animator.StringToHash("Locomotion -> Plant Turn");
        private static readonly int transition_IdleToIdleTurn = Animator.StringToHash("Idle -> Idle Turn");
        private static readonly int param_LocomotionCycleOffset = Animator.StringToHash("LocomotionCycleOffset");
        private static readonly int param_LocomotionNormalizedTime = Animator.StringToHash("LocomotionNormalizedTime");
        private static readonly int param_MirrorTurn = Animator.StringToHash("MirrorTurn");
        private static readonly int param_CurrentAngleAbs = Animator.StringToHash("CurrentAngleAbs");
        private static readonly int param_LocomStyle = Animator.StringToHash("LocomotionStyle");
        private static readonly int param_Grounded = Animator.StringToHash("Grounded");
        private static readonly int param_Kick = Animator.StringToHash("Kick");
        #endregion

        /// <summary>
        /// The smoothed move direction and its SmoothDamp velocity; they persist across frames and
        /// ease toward WorldMoveDirRaw or toward zero.
        /// </summary>
        private Vector3 cWorldMoveDir, cWorldMoveDirVel;
        /// <summary>
        /// Hides Component.transform and stays null until Awake assigns it.
        /// </summary>
        private Transform transform;

        /// <summary>
        /// Set when input rises above c_inputTakeMinOff and cleared when it falls below, then sent
        /// to the animator as ShouldMove.
        /// </summary>
        private bool _shouldMove;
        /// <summary>
        /// Signed yaw in degrees from the current forward to currentTurnToDir: positive toward the
        /// right, negative toward the left, 0 for a zero direction.
        /// </summary>
        private float turnAngleTarget;
        /// <summary>
        /// True in Idle and Locomotion, so Move blends tier values by actual speed; false in Take
        /// Off, so the requested tier's values are used directly.
        /// </summary>
        private bool _rbRelativeMoveParams;
        private Quaternion _rotationVel;
        /// <summary>
        /// The turn angle when Plant Turn was entered; a later opposite sign can cancel the turn.
        /// </summary>
        private float plantEnterAngle;
        private float locomotionNormalizedTime;
        /// <summary>
        /// Ramp clock, held in [0, fullSpeedDampTime] while moving and in [0, stopDampTime] while
        /// stopping.
        /// </summary>
        private float currentLerpTime;
        /// <summary>
        /// The angle from the last moving frame, used by Idle Turn when it is not entered directly
        /// from Idle.
        /// </summary>
        private float lastInputTurnAngleTarget;
        private Vector3 currentTurnToDir;
        private LocomSpeedType tryMoveSpeedType;
        /// <summary>
        /// Either StandProps or CrouchProps, set only by the IsCrouching setter; every speed and
        /// damping lookup reads it.
        /// </summary>
        public LocomotionControlProps cLocomHeightProps { get; private set; }
        /// <summary>
        /// Horizontal velocity from the latest OnAnimatorMove, stored as (x, z) and applied each
        /// physics step.
        /// </summary>
        private Vector2 rbToSetFixedUpdate;
        /// <summary>
        /// Separate SmoothDamp velocity for the forced-turn correction, kept apart from
        /// _rotationVel.
        /// </summary>
        private Quaternion rotVel2;

		private void OnCrouchSet() 
		{
            IsCrouching = controller.IsCrouching;
		}

		/// <summary>
		/// Unhooks from the outgoing controller before it is swapped.
		/// </summary>
		protected override void OnBeforeOverrideOrRelease() =>
			controller.OnCrouchSet -= OnCrouchSet;

		/// <summary>
		/// Copies the default controller's crouch unless crouching is isolated, hooks the new
		/// controller and reapplies its crouch through the setter.
		/// </summary>
		protected override void OnAfterOverrideOrRelease()
		{
			if (!controller.UseIsolatedCrouch)
				controller.IsCrouching = DefController.IsCrouching;
			controller.OnCrouchSet += OnCrouchSet;
			IsCrouching = controller.IsCrouching;
            TryMoveSpeedType = tryMoveSpeedType;
		}

		/// <summary>
		/// Each call clones the AudioSource as a new child of this object, keeping its local
		/// transform because instantiateInWorldSpace is false.
		/// </summary>
		private void Sound(AudioSource audioSource)
		{
			if (audioSource)
			{
				Instantiate(audioSource, gameObject.transform, false);
			}
		}

		/// <summary>
		/// With no predefined props the component disables itself, so no controller is started and
		/// later callbacks are skipped.
		/// </summary>
		private void Awake()
		{
			if (predefinedProps.Count == 0)
			{
				enabled = false;
				return;
			}
			// An out-of-range index falls back to the first entry. Example: index 5 with three
			// props becomes 0.
			defLocomotionIndex = defLocomotionIndex >= predefinedProps.Count ? (ushort)0 : defLocomotionIndex;
			rb = GetComponent<Rigidbody>();
			transform = GetComponent<Transform>();
			StartUp(new LocomotionController(predefinedProps[defLocomotionIndex]), GetComponent<Animator>());
            TryMoveSpeedType = tryMoveSpeedType;
			// Routes the serialized posture through the setter so cLocomHeightProps and
			// LocomotionStyle are set before any movement code reads them.
			IsCrouching = isCrouching;
        }

		protected override void OnEnable()
		{
			base.OnEnable();
			// Every RootMotionSMB on the animator is initialized after the base enable logic runs.
			foreach (var item in animator.GetBehaviours<RootMotionSMB>())
			{
				item.Init(animator);
			}
		}

		[SerializeField] private ushort defLocomotionIndex;
		[SerializeField] private List<LocomotionProps> predefinedProps;

		public override void OnStateEnter(AnimatorStateInfo stateInfo, int layerIndex)
		{
			if (stateInfo.shortNameHash == state_Idle)
			{
				_rbRelativeMoveParams = true;
			}
			else if (stateInfo.shortNameHash == state_IdleTurn)
			{
				// For untargeted movement, the Idle Turn angle is the live angle when the state
				// was entered from Idle, and the last moving angle for any other entry. It is then
				// cleared so it is not reused.
				if (!controller.TurnedMovement)
				{
					if (animator.GetAnimatorTransitionInfo(0).nameHash == transition_IdleToIdleTurn)
					{
						animator.SetFloat(param_Angle, turnAngleTarget);
					}
					else
					{
						animator.SetFloat(param_Angle, lastInputTurnAngleTarget);
					}
					lastInputTurnAngleTarget = 0;
				}
			}
			else if (stateInfo.shortNameHash == state_TakeOff)
			{
				// Take Off uses the requested tier's fixed values, mirrors the animation for right
				// turns, and sets the speed param without damping.
				_rbRelativeMoveParams = false;
				GetTurnAngleTarget();
				animator.SetBool(param_MirrorTurn, turnAngleTarget > 0);
				animator.SetFloat(param_CurrentAngleAbs, Mathf.Abs(turnAngleTarget));
				animator.SetFloat(param_Angle, turnAngleTarget);
				GetNSetTargetAnimatorSpeedParam();
			}
			else if (stateInfo.shortNameHash == state_Locomotion)
			{
				// The locomotion cycle offset depends on which transition brought the state in, so
				// the stride lines up with the previous clip. QuickTurn is reset so an earlier
				// trigger does not fire again.
				_rbRelativeMoveParams = true;
				if (animator.GetAnimatorTransitionInfo(0).nameHash == transition_TakeOffToLocomotion)
				{
					GetNSetTakeOffLocomCycleOffset();
				}
				else if (animator.GetAnimatorTransitionInfo(0).nameHash == transition_PlantTurnToLocomotion)
				{
					GetNSetPlanTurnLocomCycleOffset();
				}
				animator.ResetTrigger(param_QuickTurn);
			}
			else if (stateInfo.shortNameHash == state_PlantTurn)
			{
				Sound(trunSound);
				GetTurnAngleTarget();
				// Saved so OnStateUpdate can detect the input swinging to the other side.
				plantEnterAngle = turnAngleTarget;
				animator.SetBool(param_MirrorTurn, turnAngleTarget > 0);
				animator.SetFloat(param_CurrentAngleAbs, Mathf.Abs(turnAngleTarget));
				animator.ResetTrigger(param_CancelTurn);
			}
		}

		/// <summary>
		/// Only acts while stopped with turned movement. It feeds the live angle to the Idle Turn
		/// animation when grounded and smooth turning is off; otherwise it zeroes the angle, and
		/// Move rotates the body instead.
		/// </summary>
		private void ManageIdleTurn()
		{
			if (!_shouldMove && controller.TurnedMovement)
			{
				if (!controller.OnlySmoothIdleTurn && IsGrounded)
				{
					GetTurnAngleTarget();
					animator.SetFloat(param_Angle, turnAngleTarget);
					animator.SetFloat(param_CurrentAngleAbs, Mathf.Abs(turnAngleTarget));
				}
				else
				{
					animator.SetFloat(param_Angle, 0);
					animator.SetFloat(param_CurrentAngleAbs, 0);
				}
			}
		}

		public override void OnStateUpdate(AnimatorStateInfo stateInfo, int layerIndex)
		{
			// The sprint flag is tracked on every state update of any listed state, but only when
			// a groundedManager is assigned.
			if (groundedManager)
			{
				CheckForSound();
			}

			if (stateInfo.shortNameHash == state_Idle)
			{
				ManageIdleTurn();
				GetNSetRelativeLocomVelocities();
			}
			else if (stateInfo.shortNameHash == state_IdleTurn)
			{
				ManageIdleTurn();
			}
			else if (stateInfo.shortNameHash == state_TakeOff)
			{
				GetNSetRelativeLocomVelocities();
			}
			else if (stateInfo.shortNameHash == state_Locomotion)
			{
				// Parameters are frozen while leaving for Plant Turn, so the trigger and angle set
				// there are not overwritten.
				if (animator.GetAnimatorTransitionInfo(0).nameHash != transition_LocomotionToPlantTurn)
				{
					GetNSetAnimatorParamsOnLocomotionStateUpdate(stateInfo);
				}
			}
			else if (stateInfo.shortNameHash == state_PlantTurn)
			{
				GetTurnAngleTarget();
				GetNSetRelativeLocomVelocities();
				// Cancels the turn when the target crosses to the other side by more than 30
				// degrees outside a transition. Example: entered at +120, now -45 cancels; now -20
				// does not.
				if (!animator.IsInTransition(0) &&
					Mathf.Sign(plantEnterAngle) != Mathf.Sign(turnAngleTarget) &&
					Mathf.Abs(turnAngleTarget) > 30)
				{
					animator.SetTrigger(param_CancelTurn);
				}
			}
		}

		/// <summary>
		/// Walk and Run both end sprinting; only Sprint starts it.
		/// </summary>
		private void CheckForSound()
		{
			switch (GetRelativeSpeedType(TryMoveSpeedType, ApproximateRbMagnitude, cLocomHeightProps))
			{
				case LocomSpeedType.Walk:
					if (inSprint)
					{
						inSprint = false;
						groundedManager.energyRuning = false;
					}
					break;
				case LocomSpeedType.Run:
					if (inSprint)
					{
						inSprint = false;
						groundedManager.energyRuning = false;
					}
					break;
				case LocomSpeedType.Sprint:
					if (!inSprint)
					{
						inSprint = true;
						groundedManager.energyRuning = true;
					}
					break;
				default:
					break;
			}
		}

		/// <summary>
		/// Defining this callback makes Unity leave root motion to the script, so movement comes
		/// only from Move, run after OnBeforeUpdate.
		/// </summary>
		private void OnAnimatorMove()
		{
			OnBeforeUpdate?.Invoke();
			Move(Time.deltaTime);
		}

		private void FixedUpdate()
		{
			// Applies the stored velocity each physics step while keeping the Rigidbody's vertical
			// velocity.
			SetRbVelocityIgnoreY(rbToSetFixedUpdate);
		}

		/// <summary>
		/// Target direction priority: an explicit override, then the turn target (transform, else
		/// position) flattened to this height and yawed by AdditionalTurnAngle, then the move
		/// input.
		/// </summary>
		private void GetTurnAngleTarget()
		{
			if (controller.OverrideTurnToDir)
			{
				currentTurnToDir = controller.OverriddenTurnToDir;
			}
			else if (controller.TurnedMovement)
			{
				Vector3 turnToPos =  controller.TurnToTransform?
					controller.TurnToTransform.position :
					controller.TurnToPosition;
				currentTurnToDir = Quaternion.Euler(0, controller.AdditionalTurnAngle, 0) *
					(new Vector3(turnToPos.x, transform.position.y, turnToPos.z) - transform.position);
			}
			else
			{
				currentTurnToDir = WorldMoveDir;
			}
			currentTurnToDir = currentTurnToDir.normalized; //we ONLY NORMALIZE HERE for currentTurnToDir in used
			// The cross product's y picks the sign. Example: forward (0,0,1) with target (1,0,0)
			// gives y = -1, so the angle is +90; target (-1,0,0) gives -90.
			turnAngleTarget = Vector3.Angle(transform.forward, currentTurnToDir)
				* (Vector3.Cross(currentTurnToDir, transform.forward).y >= 0 ? -1 : 1);
			turnAngleTarget = currentTurnToDir.magnitude == 0 ? 0 : turnAngleTarget;
		}

		private void SetRbVelocityIgnoreY(Vector3 _velocity)
		{
			rb.velocity = new Vector3(_velocity.x, rb.velocity.y, _velocity.z);
		}

		/// <summary>
		/// The Vector2's y is written to the Rigidbody's z.
		/// </summary>
		private void SetRbVelocityIgnoreY(Vector2 _velocity)
		{
			rb.velocity = new Vector3(_velocity.x, rb.velocity.y, _velocity.y);
		}

		/// <summary>
		/// Returns 6t⁵ − 15t⁴ + 10t³ with t = currentLerpTime / dampTime, easing in and out with
		/// zero slope at both ends; t = 0.5 gives 0.5. Callers clamp the time, so t stays in [0,1].
		/// </summary>
		public static float SmootherStep01(float currentLerpTime, float dampTime)
		{
			float t = currentLerpTime / dampTime;
			return t * t * t * (t * (6f * t - 15f) + 10f);
		}

		/// <summary>
		/// Returns 1 − cos(t·π/2): slow at first and fast near 1. Example: t = 0.5 gives about
		/// 0.293.
		/// </summary>
		public static float Coserp(float currentLerpTime, float dampTime)
		{
			return 1 - Mathf.Cos(currentLerpTime / dampTime * Mathf.PI * 0.5f);
		}

		/// <summary>
		/// Walk wins if walking was requested, the speed is below the walk threshold or Run is
		/// disabled; Run is checked the same way against Sprint. Disabled tiers are skipped.
		/// Example: walk 2, run 5, Sprint requested at speed 3 gives Run.
		/// </summary>
		private static LocomSpeedType GetRelativeSpeedType(LocomSpeedType _targetSpeedType, float _currentRbSpeed, LocomotionControlProps _cLocomHeightProps)
		{
			if (!_cLocomHeightProps.WalkDisabled)
				if (_targetSpeedType is LocomSpeedType.Walk ||
					_currentRbSpeed < _cLocomHeightProps.Walk.Physics.FullSpeed - _curSpeedErrorMargin ||
					_cLocomHeightProps.RunDisabled)
					return LocomSpeedType.Walk;

			if (!_cLocomHeightProps.RunDisabled)
				if (_targetSpeedType is LocomSpeedType.Run ||
					_currentRbSpeed < _cLocomHeightProps.Run.Physics.FullSpeed - _curSpeedErrorMargin ||
					_cLocomHeightProps.SprintDisabled)
					return LocomSpeedType.Run;

			return LocomSpeedType.Sprint;
		}

		/// <summary>
		/// Mathf.InverseLerp returns 0 when a equals b, so same-tier pairs always yield 0.
		/// </summary>
		private static float GetRbMagnInverseLerp01(float a, float b, float _currentRbSpeed)
		{
			return Mathf.Clamp01(Mathf.InverseLerp(a, b, _currentRbSpeed));
		}

		/// <summary>
		/// Pairs the tier below with the chosen tier, or Walk with itself, and blends their damping
		/// by where the speed sits between their full speeds. The result is the chosen tier's
		/// FullSpeed.
		/// </summary>
		private static void GetRelativeMoveValues(
			LocomSpeedType _targetSpeedType,
			float _currentRbSpeed,
			LocomotionControlProps _cLocomHeightProps,
			float turnAngleTarget,
			out float fullSpeed,
			out float fullSpeedDampTime,
			out float stopDampTime,
			out float turnDampTime,
			out float moveDirDampTime)
		{
			LocomotionSpeedPhysicProps clsp1 = null, clsp2 = null;
			switch (GetRelativeSpeedType(_targetSpeedType, _currentRbSpeed, _cLocomHeightProps))
			{
				case LocomSpeedType.Walk:
					clsp1 = _cLocomHeightProps.Walk.Physics;
					clsp2 = _cLocomHeightProps.Walk.Physics;
					fullSpeed = _cLocomHeightProps.Walk.Physics.FullSpeed;
					break;
				case LocomSpeedType.Run:
					clsp1 = _cLocomHeightProps.Walk.Physics;
					clsp2 = _cLocomHeightProps.Run.Physics;
					fullSpeed = _cLocomHeightProps.Run.Physics.FullSpeed;
					break;
				case LocomSpeedType.Sprint:
					clsp1 = _cLocomHeightProps.Run.Physics;
					clsp2 = _cLocomHeightProps.Sprint.Physics;
					fullSpeed = _cLocomHeightProps.Sprint.Physics.FullSpeed;
					break;
				default:
					fullSpeed = _cLocomHeightProps.Walk.Physics.FullSpeed;
					break;
			}

			// Example: walk full 2, run full 5, speed 3.5 gives 0.5, so every damp time lands
			// halfway between the two tiers.
			float lerpParam = GetRbMagnInverseLerp01(clsp1.FullSpeed, clsp2.FullSpeed, _currentRbSpeed);
			fullSpeedDampTime = Mathf.Lerp(clsp1.FullSpeedDampTime, clsp2.FullSpeedDampTime, lerpParam);
			stopDampTime = Mathf.Lerp(clsp1.StopDampTime, clsp2.StopDampTime, lerpParam);
			// The curves are sampled at |angle|/180, from 0 when straight ahead to 1 when fully
			// reversed.
			moveDirDampTime = Mathf.Lerp(
				clsp1.MoveDirectionDampTime.Evaluate(Mathf.Abs(turnAngleTarget/180)),
				clsp2.MoveDirectionDampTime.Evaluate(Mathf.Abs(turnAngleTarget/180)),
				lerpParam);

			turnDampTime = Mathf.Lerp(clsp1.MaxTurnDampTime, clsp2.MaxTurnDampTime, lerpParam);
			float clsp1TurnDampLerpEffect = Mathf.Lerp(clsp1.TurnDamperMoveDirEffector, clsp2.TurnDamperMoveDirEffector, lerpParam);
			// The effector decides how much the direction damp scales the turn damp. Example: max
			// 0.3 and direction damp 0.5 give 0.15 at effector 1 and 0.3 at effector 0.
			turnDampTime = Mathf.Lerp(
				turnDampTime,
				turnDampTime * moveDirDampTime,
				clsp1TurnDampLerpEffect);

		}

		/// <summary>
		/// Uses only the requested tier with no speed blending; any type other than Walk or Run
		/// reads Sprint.
		/// </summary>
		private static void GetMoveValues(
			LocomSpeedType locomSpeedType,
			LocomotionControlProps _cLocomHeightProps,
			float turnAngleTarget,
			out float fullSpeed,
			out float fullSpeedDampTime,
			out float stopDampTime,
			out float turnDampTime,
			out float moveDirDampTime)
		{
			LocomotionSpeedPhysicProps lsp;
			if (locomSpeedType == LocomSpeedType.Walk)
			{
				lsp = _cLocomHeightProps.Walk.Physics;
		    }
			else if (locomSpeedType == LocomSpeedType.Run)
			{
				lsp = _cLocomHeightProps.Run.Physics;
			}
			else
			{
				lsp = _cLocomHeightProps.Sprint.Physics;
			}

			fullSpeed = lsp.FullSpeed;
			fullSpeedDampTime = lsp.FullSpeedDampTime;
			stopDampTime = lsp.StopDampTime;
			moveDirDampTime = lsp.MoveDirectionDampTime.Evaluate(Mathf.Abs(turnAngleTarget / 180));
			turnDampTime = Mathf.Lerp(
				lsp.MaxTurnDampTime, 
				lsp.MaxTurnDampTime * moveDirDampTime,
				lsp.TurnDamperMoveDirEffector);
		}

		private void Move(float deltaTime)
		{
			// MoveDir / Input Vector Extraction

			Vector3 worldMoveDir = Vector3.zero, worldMoveDirRaw = Vector3.zero;

			// Input is zeroed when the controller forbids moving or while grounded during a kick.
			if (!controller.CanMove || (IsGrounded && IsKick))
			{
				WorldMoveDir = Vector3.zero;
				WorldMoveDirRaw = Vector3.zero;
			}
			else if (!controller.OverrideWorldMoveDir && OnGetWorldMoveDirections != null)
			{
				OnGetWorldMoveDirections(out worldMoveDir, out worldMoveDirRaw);
			}
			else
			{
				// An overridden direction keeps its length for WorldMoveDir, while the raw copy is
				// normalized.
				worldMoveDir = controller.OverriddenWorldMoveDir;
				worldMoveDirRaw = controller.OverriddenWorldMoveDir.normalized;
			}

			WorldMoveDir = worldMoveDir;
			WorldMoveDirRaw = worldMoveDirRaw;  //Input.normalized

			// Recomputed here because the angle depends on the direction just read.
			GetTurnAngleTarget();   // currentTurnToDir
			#region GetMovementParamVariables
			float fullSpeed, fullSpeedDampTime, stopDampTime, turnDampTime, moveDirDampTime;
			if (_rbRelativeMoveParams)
			{
				GetRelativeMoveValues(TryMoveSpeedType, ApproximateRbMagnitude,
				cLocomHeightProps, turnAngleTarget,
				out fullSpeed,
				out fullSpeedDampTime,
				out stopDampTime,
				out turnDampTime,
				out moveDirDampTime);
			}
			else
			{
				GetMoveValues(TryMoveSpeedType, cLocomHeightProps, turnAngleTarget,
				out fullSpeed,
				out fullSpeedDampTime,
				out stopDampTime,
				out turnDampTime,
				out moveDirDampTime);
			}
			#endregion
			#region Set ShouldMove            
			// Moving starts or stops only on crossing the threshold. Stopping seeds the ramp clock
			// from the current speed. Example: full 5, speed 2.5, stopDamp 0.4 gives 0.2.
			if (!_shouldMove && WorldMoveDir.magnitude > c_inputTakeMinOff)
			{
				_shouldMove = true;
			}
			else if (_shouldMove && WorldMoveDir.magnitude < c_inputTakeMinOff)
			{
				_shouldMove = false;
				currentLerpTime = Mathf.Lerp(0, stopDampTime, GetRbMagnInverseLerp01(0, fullSpeed, ApproximateRbMagnitude));
			}
			// Uses the string overload, so the name is hashed on every call.
			animator.SetBool("ShouldMove", _shouldMove);
			#endregion
			Quaternion rotationTarget = Quaternion.identity;
			if (_shouldMove)
			{
				// Set MoveDirection
				lastInputTurnAngleTarget = turnAngleTarget;
				currentLerpTime += deltaTime;
				currentLerpTime = Mathf.Clamp(currentLerpTime, 0, fullSpeedDampTime);
				// The direction eases toward the normalized input; higher damp times make turns in
				// the path wider.
				cWorldMoveDir = Vector3.SmoothDamp(
					cWorldMoveDir,
					WorldMoveDirRaw,
					ref cWorldMoveDirVel,
					moveDirDampTime,
					Mathf.Infinity,
					deltaTime);

				rotationTarget = Quaternion.LookRotation(currentTurnToDir);
				// Rotation goes through the Rigidbody, with turnDampTime from the values chosen
				// above.
				rb.MoveRotation(
					ExtensionsUnity.QuaternionSmoothDamp(
						transform.rotation,
						rotationTarget,
						ref _rotationVel,
						turnDampTime,
						deltaTime));
				// Speed is capped by a smoother-step ramp. Example: full 4, damp 0.5, clock 0.25
				// gives a cap of 2.
				float lerpParam = SmootherStep01(currentLerpTime, fullSpeedDampTime);
				Vector3 velocity = cWorldMoveDir * fullSpeed;
				// The Vector3 holds (x, z, 0); assigning it to the Vector2 field keeps x and z,
				// which the FixedUpdate overload writes back to x and z.
				Vector3 clampedVeocity = Vector2.ClampMagnitude(new Vector2(velocity.x, velocity.z), fullSpeed * lerpParam);
				rbToSetFixedUpdate = clampedVeocity * speedMuit;

			}
			else
			{
				// Set Velocity On Stop
				currentLerpTime -= deltaTime;
				// Counting down toward 0 lowers the Coserp cap below, so the body slows to a stop
				// over stopDampTime.
				currentLerpTime = Mathf.Clamp(currentLerpTime, 0, stopDampTime);
				cWorldMoveDir = Vector3.SmoothDamp(
					cWorldMoveDir,
					Vector3.zero,
					ref cWorldMoveDirVel,
					moveDirDampTime,
					Mathf.Infinity,
					deltaTime);

				// For turned movement at rest, the target faces currentTurnToDir. The body is
				// rotated here only for smooth idle turning; otherwise the Idle Turn animation
				// handles it.
				if (controller.TurnedMovement)
				{
					if (currentTurnToDir != Vector3.zero)
						rotationTarget = Quaternion.LookRotation(currentTurnToDir);
                    if (controller.OnlySmoothIdleTurn)
                    {
						rb.rotation = ExtensionsUnity.QuaternionSmoothDamp(
							transform.rotation,
							rotationTarget,
							ref _rotationVel,
							cLocomHeightProps.TurnedMoveIdleSmoothTurnDampTime,
							deltaTime);
					}
				}

				// The current velocity scaled by fullSpeed is capped at fullSpeed times Coserp.
				// Example: full 4, stopDamp 0.4, clock 0.2 gives a cap of about 1.17.
				Vector3 velocity = rb.velocity * fullSpeed;
				Vector2 velocity2f = new Vector2(velocity.x, velocity.z);
				float lerpParam = Coserp(currentLerpTime, stopDampTime);
				Vector2 clampedVeocity = Vector2.ClampMagnitude(velocity2f, fullSpeed * lerpParam);
				rbToSetFixedUpdate = clampedVeocity;
			}
            if (controller.TurnedMovement && rotationTarget != Quaternion.identity)
            {
                float angDiff = Quaternion.Angle(rotationTarget, rb.rotation);
                // Once the gap passes the threshold, the transform is pushed further by the excess
                // toward the turn side. Example: threshold 60 with a gap of 80 adds 20 degrees.
                if (angDiff > cLocomHeightProps.TurnedMoveForceTurnAtAngle)
                {
                    var additionalTarget = Quaternion.AngleAxis(
                        Mathf.Abs(Mathf.Abs(angDiff) - cLocomHeightProps.TurnedMoveForceTurnAtAngle), 
                        Vector3.up * Mathf.Sign(turnAngleTarget)) * transform.rotation;
                    transform.rotation = ExtensionsUnity.QuaternionSmoothDamp(
                        transform.rotation,
                        additionalTarget,
                        ref rotVel2,
                        cLocomHeightProps.TurnedMoveForceTurnDampTime,
                        deltaTime);
                }
            }
			// SET LAST RB MAGNITUDE BECAUSE, TYPE OF STOP ANIMATION CAN BE DECIDED
			animator.SetFloat(param_LastRbMagnitudeSet, Rb_H_Magnitude);
			// Fires after rotation, velocity and LastRbMagnitudeSet have been updated for this
			// frame.
			_OnLocomotionMoveDone?.Invoke();
		}

		#region State Update Related

		private Vector2 GetTargetAnimatorLocomVelocities()
		{
			// For a pure yaw, negating y gives the inverse rotation, which turns the world-space
			// velocity direction into local space with x sideways and z forward. A zero velocity
			// gives (0,0).
			Vector3 rbRelativeVelocityVecToTransform = new Quaternion(transform.rotation.x,
				-transform.rotation.y, transform.rotation.z, transform.rotation.w) * (RbVelocityNoY.normalized);
			Vector2 targetAnimatorVelocity = new Vector2(rbRelativeVelocityVecToTransform.x, rbRelativeVelocityVecToTransform.z);
			return targetAnimatorVelocity;
		}

		private void SetRelativeLocomVelocities(float fullSpeedA, float fullSpeedB, float dampTimeA, float dampTimeB)
		{
			Vector2 targetAnimatorVelocity = GetTargetAnimatorLocomVelocities();
			float lerpparam = GetRbMagnInverseLerp01(fullSpeedA, fullSpeedB, ApproximateRbMagnitude);
			// The damp time is blended by how far the speed sits between the two full speeds.
			dampTimeA = Mathf.Lerp(dampTimeA, dampTimeB, lerpparam);
			animator.SetFloat(param_VelX, targetAnimatorVelocity.x, dampTimeA, Time.deltaTime);
			animator.SetFloat(param_VelY, targetAnimatorVelocity.y, dampTimeA, Time.deltaTime);
		}

		private void GetNSetRelativeLocomVelocities()
		{
			// Walk pairs 0 with the walk full speed; higher tiers pair the tier below with the
			// current one.
			float dampTimeA = 0, dampTimeB = 0, speedA = 0, speedB = 0;

			switch (GetRelativeSpeedType(TryMoveSpeedType, ApproximateRbMagnitude, cLocomHeightProps))
			{
				case LocomSpeedType.Walk:
					dampTimeA = cLocomHeightProps.Walk.Animations.VelocityParamsDampTime;
					dampTimeB = cLocomHeightProps.Walk.Animations.VelocityParamsDampTime;
					speedA = 0;
					speedB = cLocomHeightProps.Walk.Physics.FullSpeed;
					break;
				case LocomSpeedType.Run:
					dampTimeA = cLocomHeightProps.Walk.Animations.VelocityParamsDampTime;
					dampTimeB = cLocomHeightProps.Run.Animations.VelocityParamsDampTime;
					speedA = cLocomHeightProps.Walk.Physics.FullSpeed;
					speedB = cLocomHeightProps.Run.Physics.FullSpeed;
					break;
				case LocomSpeedType.Sprint:
					dampTimeA = cLocomHeightProps.Run.Animations.VelocityParamsDampTime;
					dampTimeB = cLocomHeightProps.Sprint.Animations.VelocityParamsDampTime;
					speedA = cLocomHeightProps.Run.Physics.FullSpeed;
					speedB = cLocomHeightProps.Sprint.Physics.FullSpeed;
					break;

			}
			SetRelativeLocomVelocities(speedA, speedB, dampTimeA, dampTimeB);
		}

		private void SetRelativeSpeedParam(float paramA, float paramB, float fullSpeedA, float fullSpeedB)
		{
			float lerpparam = GetRbMagnInverseLerp01(fullSpeedA, fullSpeedB, ApproximateRbMagnitude);
			float speed = Mathf.Lerp(paramA, paramB, lerpparam);
			// With noSpeed, the param still damps toward 0 rather than jumping.
			if (noSpeed)
            {
				animator.SetFloat(param_Speed, 0, cLocomHeightProps.AnimSpeedParamDampTime, Time.deltaTime);
				return;
            }
			animator.SetFloat(param_Speed, speed, cLocomHeightProps.AnimSpeedParamDampTime, Time.deltaTime);
		}
			
		/// <summary>
		/// Sets Speed at once, without damping, from the requested tier on Take Off.
		/// </summary>
		private void GetNSetTargetAnimatorSpeedParam()
		{
			float speed = 0;
			switch (TryMoveSpeedType)
			{
				case LocomSpeedType.Walk:
					speed = cLocomHeightProps.Walk.Animations.SpeedParam;
					break;
				case LocomSpeedType.Run:
					speed = cLocomHeightProps.Run.Animations.SpeedParam;
					break;
				case LocomSpeedType.Sprint:
					speed = cLocomHeightProps.Sprint.Animations.SpeedParam;
					break;
			}
			if (noSpeed)
			{
				animator.SetFloat(param_Speed, 0);
				return;
			}
			animator.SetFloat(param_Speed, speed);
		}

		private void GetNSetTakeOffLocomCycleOffset()
		{
			AnimationCurve curve = null;
			switch (TryMoveSpeedType)
			{
				case LocomSpeedType.Walk:
					curve = cLocomHeightProps.Walk.Animations.TakeOffLocomCycleOffset;
					break;
				case LocomSpeedType.Run:
					curve = cLocomHeightProps.Run.Animations.TakeOffLocomCycleOffset;
					break;
				case LocomSpeedType.Sprint:
					curve = cLocomHeightProps.Sprint.Animations.TakeOffLocomCycleOffset;
					break;
			}
			if (curve != null)
			{
				GetTurnAngleTarget();
				float cycleOffset = curve.Evaluate(animator.GetFloat(param_CurrentAngleAbs) / 180);
				// A mirrored turn shifts the cycle by half its length.
				cycleOffset = animator.GetBool(param_MirrorTurn) ? cycleOffset + .5f : cycleOffset;
				animator.SetFloat(param_LocomotionCycleOffset, cycleOffset);
			}
		}
        private void GetNSetPlanTurnLocomCycleOffset()
		{
			AnimationCurve curve = null;
			switch (TryMoveSpeedType)
			{
				case LocomSpeedType.Walk:
					curve = cLocomHeightProps.Walk.Animations.PlantTurnToLocomOffSet;
					break;
				case LocomSpeedType.Run:
					curve = cLocomHeightProps.Run.Animations.PlantTurnToLocomOffSet;
					break;
				case LocomSpeedType.Sprint:
					curve = cLocomHeightProps.Sprint.Animations.PlantTurnToLocomOffSet;
					break;
			}
			if (curve != null)
			{
				GetTurnAngleTarget();
				// Uses the live turn angle, unlike the take-off offset, which reads
				// CurrentAngleAbs from the animator.
				float cycleOffset = curve.Evaluate(Mathf.Abs(turnAngleTarget) / 180);
				cycleOffset = animator.GetBool(param_MirrorTurn) ? cycleOffset + .5f : cycleOffset;
				animator.SetFloat(param_LocomotionCycleOffset, cycleOffset);
			}
		}

		private void SetRelativeLocomSpeedMultiplier(AnimationCurve curveA, AnimationCurve curveB, float fullSpeedA, float fullSpeedB)
		{
			// Both curves are needed; otherwise the multiplier keeps its previous value.
			if (curveA != null && curveB != null)
			{
				float evaEval = Mathf.Abs(turnAngleTarget) / 180;
				float lerpparam = GetRbMagnInverseLerp01(fullSpeedA, fullSpeedB, ApproximateRbMagnitude);
				var spDelta = Mathf.Lerp(
					curveA.Evaluate(evaEval),
					curveB.Evaluate(evaEval),
					lerpparam);
				if (noSpeed)
				{
					animator.SetFloat(param_LocomotionSpeedMultiplier, 0);
					return;
				}
				animator.SetFloat(param_LocomotionSpeedMultiplier, spDelta);
			}
		}
		/// <summary>
		/// Picks the lower and upper tier for the actual speed, then updates the multiplier, the
		/// velocities, the speed param and the plant-turn trigger in that order. Walk uses walk
		/// values on both sides, so its multiplier comes only from the walk curve.
		/// </summary>
		private void GetNSetAnimatorParamsOnLocomotionStateUpdate(AnimatorStateInfo stateInfo)
		{
			GetTurnAngleTarget();
			AnimationCurve locomSpeedCurveA = null, locomSpeedCurveB = null;
			float fullSpeedA = 0, fullSpeedB = 0;
			float dampTimeA = 0, dampTimeB = 0;
			float rbRelativeSpeedA = 0, rbRelativeSpeedB = 0;
			float speedParamA = 0, speedParamB = 0;
			var rbRelativeSpeedType = GetRelativeSpeedType(TryMoveSpeedType, ApproximateRbMagnitude, cLocomHeightProps);
			switch (rbRelativeSpeedType)
			{
				case LocomSpeedType.Walk:
					locomSpeedCurveA = cLocomHeightProps.Walk.Animations.LocomotionSpeed;
					locomSpeedCurveB = cLocomHeightProps.Walk.Animations.LocomotionSpeed;
					fullSpeedA = cLocomHeightProps.Walk.Physics.FullSpeed;
					fullSpeedB = cLocomHeightProps.Walk.Physics.FullSpeed;
					dampTimeA = cLocomHeightProps.Walk.Animations.VelocityParamsDampTime;
					dampTimeB = cLocomHeightProps.Walk.Animations.VelocityParamsDampTime;
					rbRelativeSpeedA = 0;
					rbRelativeSpeedB = cLocomHeightProps.Walk.Physics.FullSpeed;
					speedParamA = 0;
					speedParamB = cLocomHeightProps.Walk.Animations.SpeedParam;
					break;
				case LocomSpeedType.Run:
					locomSpeedCurveA = cLocomHeightProps.Walk.Animations.LocomotionSpeed;
					locomSpeedCurveB = cLocomHeightProps.Run.Animations.LocomotionSpeed;
					fullSpeedA = cLocomHeightProps.Walk.Physics.FullSpeed;
					fullSpeedB = cLocomHeightProps.Run.Physics.FullSpeed;
					dampTimeA = cLocomHeightProps.Walk.Animations.VelocityParamsDampTime;
					dampTimeB = cLocomHeightProps.Run.Animations.VelocityParamsDampTime;
					rbRelativeSpeedA = cLocomHeightProps.Walk.Physics.FullSpeed;
					rbRelativeSpeedB = cLocomHeightProps.Run.Physics.FullSpeed;
					speedParamA = cLocomHeightProps.Walk.Animations.SpeedParam;
					speedParamB = cLocomHeightProps.Run.Animations.SpeedParam;
					break;
				case LocomSpeedType.Sprint:
					locomSpeedCurveA = cLocomHeightProps.Run.Animations.LocomotionSpeed;
					locomSpeedCurveB = cLocomHeightProps.Sprint.Animations.LocomotionSpeed;
					fullSpeedA = cLocomHeightProps.Run.Physics.FullSpeed;
					fullSpeedB = cLocomHeightProps.Sprint.Physics.FullSpeed;
					dampTimeA = cLocomHeightProps.Run.Animations.VelocityParamsDampTime;
					dampTimeB = cLocomHeightProps.Sprint.Animations.VelocityParamsDampTime;
					rbRelativeSpeedA = cLocomHeightProps.Run.Physics.FullSpeed;
					rbRelativeSpeedB = cLocomHeightProps.Sprint.Physics.FullSpeed;
					speedParamA = cLocomHeightProps.Run.Animations.SpeedParam;
					speedParamB = cLocomHeightProps.Sprint.Animations.SpeedParam;
					break;
			}
			SetRelativeLocomSpeedMultiplier(locomSpeedCurveA, locomSpeedCurveB, fullSpeedA, fullSpeedB);
			SetRelativeLocomVelocities(rbRelativeSpeedA, rbRelativeSpeedB, dampTimeA, dampTimeB);
			SetRelativeSpeedParam(speedParamA, speedParamB, rbRelativeSpeedA, rbRelativeSpeedB);
			GetNSetPlantTurnTrigger(rbRelativeSpeedType, stateInfo);
		}

		private void GetNSetPlantTurnTrigger(LocomSpeedType _relativeSpeedType, AnimatorStateInfo stateInfo)
		{
			// No plant turn happens during the Take Off → Locomotion blend.
			if (!cLocomHeightProps.HasPlantTurnAnimation ||
				animator.GetAnimatorTransitionInfo(0).nameHash == transition_TakeOffToLocomotion)
				return;			 
			bool hasPlantTurn = false;
			float minPlantTurnAngle = 90;
			switch (_relativeSpeedType)
			{
				case LocomSpeedType.Walk:
					hasPlantTurn = cLocomHeightProps.Walk.Animations.HasPlantTurn;
					minPlantTurnAngle = cLocomHeightProps.Walk.Animations.MinPlantTurnAngle;
					break;
				case LocomSpeedType.Run:
					hasPlantTurn = cLocomHeightProps.Run.Animations.HasPlantTurn;
					minPlantTurnAngle = cLocomHeightProps.Run.Animations.MinPlantTurnAngle;
					break;
				case LocomSpeedType.Sprint:
					hasPlantTurn = cLocomHeightProps.Sprint.Animations.HasPlantTurn;
					minPlantTurnAngle = cLocomHeightProps.Sprint.Animations.MinPlantTurnAngle;
					break;
			}
			// Non-short-circuit &, with the same result as &&.
			if (Mathf.Abs(turnAngleTarget)> minPlantTurnAngle & hasPlantTurn)
			{
				animator.SetTrigger(param_QuickTurn);
				// Stores the phase where locomotion should resume, wrapped to [0,1). Example:
				// normalizedTime 2.3 with offset 0.6 gives (1 + 2.3 + 0.6) % 1 = 0.9.
				locomotionNormalizedTime = (1 + stateInfo.normalizedTime + animator.GetFloat(param_LocomotionCycleOffset)) % 1;
				animator.SetFloat(param_LocomotionNormalizedTime, locomotionNormalizedTime);
			}
			else
			{
				animator.ResetTrigger(param_QuickTurn);
			}
		}
        #endregion

        #region Others Methods
        /// <summary>
        /// Reuses the default props but blocks moving, crouching and standing.
        /// </summary>
        public override LocomotionController CreateSelfDisablerController()
		{
			var thisController = ConstructController(DefController.SerializedProps);
			thisController.CanCrouch = false;
			thisController.CanMove = false;
			thisController.CanStand = false;
			return thisController;
		}

		public override LocomotionController CreateController(string _message = null)
		{
			// A null list or message gives null; otherwise the first props with a matching ID are
			// used, or null when none match.
			if (predefinedProps == null || _message == null)
				return null;
			else
				return ConstructController(predefinedProps.FirstOrDefault(x => x.ID == _message));
		}

        private LocomotionController ConstructController(LocomotionProps _props)
        {
            return new LocomotionController(_props);
        }
        #endregion
    }
}
