/*
 * Drives a ranged weapon held by a humanoid agent by turning gear commands and animator state
 * callbacks into overrides on the agent's hand IK, look IK, animator layer weight, locomotion and
 * cover managers. Awake finds those managers on the agent and creates one or more controllers from
 * each, using IDs the weapon supplies. Pulling out pushes overrides under overrideID_1, aiming
 * adds look and turned-locomotion overrides under overrideID_2, and un-aiming, holstering and
 * entering the Empty state release them again. While aiming, per-user aim fixer data is copied
 * onto helper transforms and blended over frames. GetAimPosRot then mixes those transforms by the
 * current aim angles into the target the right hand and elbow hints follow.
 */
using System.Collections;
using UnityEngine;
using Assets.IntenseTPS.Scripts.Common;
using Assets.IntenseTPS.Scripts.Controllers.Humanoid;
using Assets.IntenseTPS.Scripts.Controllers.Humanoid.Cover;
using Assets.IntenseTPS.Scripts.Controllers.Humanoid.Gear.Weapon.RangedWeapons;
using Assets.IntenseTPS.Scripts.Controllers.Humanoid.LimbIK;
using Assets.IntenseTPS.Scripts.Controllers.Humanoid.Locomotion;
using Assets.IntenseTPS.Scripts.Controllers.Humanoid.LookIK;
using Assets.IntenseTPS.Scripts.Other;

namespace Assets.IntenseTPS.Scripts.Controllers.Humanoid.Gear.Weapon.RangedWeapons
{
	/// <summary>
	/// Subclasses supply TargetAnglesVH and may fill in the empty virtual hooks, such as the fire,
	/// reload and animation-event methods. Overrides pushed under the two IDs stay active until the
	/// matching ReleaseController call, so each added override path needs a release path.
	/// </summary>
	public abstract class RangedWeaponDriver : WeaponDriver, IGearCommandHandler<GearCommandAimWeapon>, IGearCommandHandler, IGearCommandHandler<GearCommandUnAimWeapon>, IGearCommandHandler<GearCommandFireWeapon>, IGearCommandHandler<GearCommandReloadWeapon>
	{


		public AimType _DEBUG_TryAimType = AimType.NOT_AIMING;
		public static readonly float noHitZ = 1000;


		/// <summary>
		/// Target aim angles are clamped to these ranges in GetTargetAimPosAnglesVH. GetAimPosRot
		/// divides by the same ends, so an angle at a limit gives a blend weight of 1. For example,
		/// -27.5 vertical gives |-27.5 / -55| = 0.5.
		/// </summary>
		public static readonly UnityEngine.Vector2 estimatedAimAngleMinMaxVertical = new UnityEngine.Vector2(-55, 55);
		public static readonly UnityEngine.Vector2 estimatedAimAngleMinMaxHorizontal = new UnityEngine.Vector2(-55, 55);

		/// <summary>
		/// Smoothing time used by SmoothSetAimPos when it advances aimPosLerper toward 1.
		/// </summary>
		public static readonly float aimPosDampTime = 0.11f;
		/// <summary>
		/// Smoothing time used by GetAimPosRot to move _curAimAngle toward the clamped target
		/// angles.
		/// </summary>
		public static readonly float aimAngleDampTime = 0.15f;
		/// <summary>
		/// Key for the overrides pushed on pull-out: hand IK, layer weights, locomotion and cover.
		/// Locomotion and cover are released on holster, and hand IK and layer weights are released
		/// on entering the Empty state.
		/// </summary>
		protected static readonly string overrideID_1 = "ovrID01Weapon";
		/// <summary>
		/// Key for the overrides that are only active while aiming: look IK and turned locomotion.
		/// They are pushed in ProcessCommand(GearCommandAimWeapon) and released in
		/// ProcessCommand(GearCommandUnAimWeapon).
		/// </summary>
		protected static readonly string overrideID_2 = "ovrID02Weapon";

		/// <summary>
		/// Animator layer indices. They are read by SetLayerTargetWeights, and the upper body index
		/// also by the transition check in OnStateUpdateCurrentUser, so they must match the layer
		/// order in the agent's animator controller.
		/// </summary>
		public static readonly ushort upperBodyLayerIndex = 2;
		public static readonly ushort rightArmLayerIndex = 3;
		public static readonly ushort leftArmLayerIndex = 4;

		public static readonly ushort rightHandLayerIndex = 5;
		public static readonly ushort leftHandLayerIndex = 6;

		/// <summary>
		/// Hashes of short state names, compared with AnimatorStateInfo.shortNameHash in the state
		/// callbacks below.
		/// </summary>
		public static readonly int state_Empty = Animator.StringToHash("Empty");
		public static readonly int state_ModifyWeapon = Animator.StringToHash("ModifyingWeapon");
		public static readonly int state_PullOutWeapon = Animator.StringToHash("PullOutWeapon");
		public static readonly int state_AimingWithWeapon = Animator.StringToHash("AimingWithWeapon");
		public static readonly int state_IdleWithWeapon = Animator.StringToHash("IdleWithWeapon");
		public static readonly int state_HolsterWeapon = Animator.StringToHash("HolsterWeapon");
		public static readonly int state_ReloadWeapon = Animator.StringToHash("ReloadWeapon");
		/// <summary>
		/// SmoothSetAimPos stops once aimPosLerper reaches this value, because SmoothDamp only
		/// approaches 1 and would otherwise keep the coroutine running.
		/// </summary>
		private static readonly float aimPos_Eps = 0.99f;
		/// <summary>
		/// Toggled by Light and Laser. While either one is true, keepHip makes Update keep the
		/// weapon in hip-fire aim.
		/// </summary>
		public bool laserOn = false,
						lightOn = false;

		/// <summary>
		/// Set by the right hand IK controller's OnIKDisableFinish event. The next aim command then
		/// snaps the aim fixer instead of blending from stale values, and clears this flag.
		/// </summary>
		private bool rightHandIKDisabled = false;
		/// <summary>
		/// aimPosLerper is the blend progress from 0 to 1 of currentAimFixer toward TargetAimFixer.
		/// aimPosLerperVel is the SmoothDamp velocity that goes with it.
		/// </summary>
		private float aimPosLerper = 0, aimPosLerperVel = 0;
		/// <summary>
		/// Smoothed aim angles, with x vertical and y horizontal, plus their SmoothDamp velocity.
		/// They persist between aims, so a new aim starts from the last angle reached.
		/// </summary>
		private Vector2 _curAimAngle,
						curAimAngleVel;


		/// <summary>
		/// Working copy that SmoothSetAimPos blends toward TargetAimFixer. It stays null until the
		/// first aim command, and that null is what makes the first aim snap.
		/// </summary>
		private XmlSerializeDeserialize.AimPositionFixer currentAimFixer = null;
		/// <summary>
		/// Handle to the running blend, so that a new aim command can stop the previous blend
		/// before starting its own.
		/// </summary>
		private Coroutine smoothSetAimPos;

		/// <summary>
		/// Target aim angles from the subclass, with x vertical and y horizontal in degrees. They
		/// are clamped before use.
		/// </summary>
		protected abstract UnityEngine.Vector2 TargetAnglesVH { get; }
		/// <summary>
		/// Only this class and subclasses can set it, and this class never assigns it.
		/// </summary>
		public Vector3 tryFireToPosition { get; protected set; }


		protected LimbIKManager leftHandIKMan { get; private set; }
		protected LimbIKManager rightHandIKMan { get; private set; }
		protected LimbIKController leftHandIKController { get; private set; }
		protected LimbIKController rightHandIKController { get; private set; }

		protected LookIKManager lookIKMan { get; private set; }
		protected LookIKController lookIKController { get; private set; }

		protected LookIKProps lookIKPropsAimHipFireSight { get; private set; }
		protected LookIKProps lookIKPropsBlindAimUp { get; private set; }

		protected AnimatorLayerWeightManager animLWeightMan { get; private set; }
		protected AnimLayerController animLayerController { get; private set; }

		protected LocomotionManager locomMan { get; private set; }
		protected LocomotionController locomControllerRelaxed { get; private set; }
		protected LocomotionController locomControllerTurnedWeapon { get; private set; }

		protected CoverManager coverMan { get; private set; }
		protected CoverController coverController { get; private set; }

		/// <summary>
		/// True while the flashlight or laser is on. Update uses it to keep requesting hip-fire
		/// aim, and Light and Laser use it to decide whether to drop hip fire.
		/// </summary>
		public bool keepHip
		{
			get
			{
				return lightOn || laserOn;
			}
		}
		/// <summary>
		/// The RangedWeapon component on this GameObject. If it is missing, Awake destroys the
		/// driver.
		/// </summary>
		public RangedWeapon _RWeaponPropholder { get; private set; }
		/// <summary>
		/// Owns the helper fixer transforms that the IK targets and hints follow. OnDestroy calls
		/// DestroyAll on it.
		/// </summary>
		public RangedWeaponCharacterBones RWeaponCharBones { get; private set; }
		public Transform LeftHandleOfWeapon { get; private set; }
		protected Transform userHeadTransform { get; private set; }

		/// <summary>
		/// Chooses between aim and idle weights in OnStateUpdateCurrentUser. It is set by the aim
		/// command and cleared by the un-aim command.
		/// </summary>
		protected bool IsAiming { get; set; }
		/// <summary>
		/// Per-user position data, loaded in Awake by ReloadUserWeaponPosData, which substitutes
		/// defaults when no entry is found.
		/// </summary>
		public XmlSerializeDeserialize.RangedWeaponPositionData UserWeaponPosData { get; set; }

		/// <summary>
		/// The fixer that the current aim type is blending toward. It is taken from
		/// UserWeaponPosData on each aim command.
		/// </summary>
		public XmlSerializeDeserialize.AimPositionFixer TargetAimFixer { get; private set; }

		/// <summary>
		/// Guards StopQuickOrStartStoppingUsing against starting a second holster retry loop. It is
		/// cleared when the Empty state is entered and the stop callback is set.
		/// </summary>
		protected bool stoppingUsing { get; private set; }

		/// <summary>
		/// The order of steps matters. The weapon component and bones must exist before controllers
		/// are created from its IDs, and the position data must be loaded before any command reads
		/// it.
		/// </summary>
		protected override void Awake()
		{
			base.Awake();

			// The assignment inside the condition fetches the RangedWeapon component, so its
			// absence also ends setup.
			if ((!CurrentGearOwner ||
				 !(_RWeaponPropholder = GetComponent<RangedWeapon>())))
			{
				UnityEngine.Debug.Log("Nothing to drive...");
				Destroy(this);
				return;
			}
			RWeaponCharBones = new RangedWeaponCharacterBones(AgentAnimator,
															 _RWeaponPropholder,
															 this);
            ReloadUserWeaponPosData();




            // Gear components start disabled. They are enabled again only when Detacher is called
            // with enableComponents true.
            MonoBasedInventoryGear.SetGearComponents(transform, false);


            // When several LimbIKManagers share the same bone, the last one found wins.
            var allHandMans = AgentTransform.GetComponents<LimbIKManager>();
            foreach (var hMan in allHandMans)
            {
                if (hMan._LimbBodyBone == LimbIKManager.LimbBodyBone.LeftHand) leftHandIKMan = hMan;
                else if (hMan._LimbBodyBone == LimbIKManager.LimbBodyBone.RightHand) rightHandIKMan = hMan;
            }
            if (leftHandIKMan) leftHandIKController = leftHandIKMan.CreateController(_RWeaponPropholder.LeftHandIKPropsID);
            if (rightHandIKMan) rightHandIKController = rightHandIKMan.CreateController(_RWeaponPropholder.RightHandIKPropsID);
            if (rightHandIKController != null) rightHandIKController.OnIKDisableFinish += OnRightHandIKDisabled;


            lookIKMan = AgentTransform.GetComponent<LookIKManager>();


            if (lookIKMan)
            {
                // This first controller only supplies the hip-fire and sight look props.
                // lookIKController is overwritten just below, so the blind-aim controller is the
                // one kept, and ProcessCommand(GearCommandAimWeapon) later swaps whichever props
                // the aim type needs into it.
                lookIKController = lookIKMan.CreateController(_RWeaponPropholder.LookIKPropsIDOnAimSighHipFire);

                if (lookIKController != null) lookIKPropsAimHipFireSight = lookIKController.SerializedProps;


                lookIKController = lookIKMan.CreateController(_RWeaponPropholder.LookIKPropsIDOnBlindAimLeft);
                if (lookIKController != null)
                {
                    lookIKPropsBlindAimUp = lookIKController.SerializedProps;
                    lookIKController.targetWeight = 1;
                }
            }


            animLWeightMan = AgentTransform.GetComponent<AnimatorLayerWeightManager>();
            if (animLWeightMan) animLayerController = animLWeightMan.CreateController(_RWeaponPropholder.AnimLayerPropsID);


            locomMan = AgentTransform.GetComponent<LocomotionManager>();
            if (locomMan)
            {
                locomControllerRelaxed = locomMan.CreateController(_RWeaponPropholder.RelaxedLocomotionPropsID);
                locomControllerTurnedWeapon = locomMan.CreateController(_RWeaponPropholder.TurnedWeaponLocomotionPropsID);
            }
            // The turned-weapon locomotion controller is marked as turned movement. It is used
            // when aiming, and on pull-out unless the weapon's idle locomotion type is
            // IDLE_ANIMATED.
            if (locomControllerTurnedWeapon != null) locomControllerTurnedWeapon.TurnedMovement = true;


            coverMan = AgentTransform.GetComponent<CoverManager>();
            if (coverMan) coverController = coverMan.CreateController();
            if (coverController != null) coverController.CanCover = true;




            // Left hand IK target. It is destroyed together with this driver in OnDestroy.
            LeftHandleOfWeapon = _RWeaponPropholder.leftHand;
            userHeadTransform = AgentAnimator.GetBoneTransform(HumanBodyBones.Head);
        }


        /// <summary>
        /// Stores the weapon away: it disables its gear components, hides the GameObject and
        /// unparents it.
        /// </summary>
        public override void Attacher()
        {
            MonoBasedInventoryGear.SetGearComponents(transform, false);
            gameObject.SetActive(false);
            transform.SetParent(null);
        }
        /// <summary>
        /// Takes the weapon out: it sets the gear components' enabled state, shows the GameObject
        /// and parents it under setParent. A null setParent leaves it at the scene root.
        /// </summary>
        public override void Detacher(bool enableComponents, UnityEngine.Transform setParent = null)
        {
            MonoBasedInventoryGear.SetGearComponents(transform, enableComponents);
            gameObject.SetActive(true);
            transform.SetParent(setParent);
        }

        /// <summary>
        /// Empty hooks for subclasses.
        /// </summary>
        public virtual void OnFire(int count) { }
        public virtual void Shake() { }
        /// <summary>
        /// Toggles the flashlight if the weapon has one. For example, if the laser is off and the
        /// light is switched off during hip fire, keepHip turns false and an un-aim is sent.
        /// </summary>
        public void Light()
        {
            if (!_RWeaponPropholder._flashLight) return;
            lightOn = !lightOn;
            _RWeaponPropholder.FlashLightOnOff(lightOn);
            GameManager.WeaponSound(0);
            if (!keepHip && _RWeaponPropholder.CurrentAimType == AimType.HIPFIRE) _WeaponMan.SendCommandToCurrentActiveGearNDriver(new GearCommandUnAimWeapon());
        }
        /// <summary>
        /// Same flow as Light, but it also shows or hides the laser hit object when there is one.
        /// </summary>
        public void Laser()
        {
            if (!_RWeaponPropholder._laserRender) return;
            laserOn = !laserOn;
            _RWeaponPropholder._laserRender.enabled = laserOn;
            if (_RWeaponPropholder._laserHitins) _RWeaponPropholder._laserHitins.SetActive(laserOn);
            GameManager.WeaponSound(0);


            if (!keepHip && _RWeaponPropholder.CurrentAimType == AimType.HIPFIRE) _WeaponMan.SendCommandToCurrentActiveGearNDriver(new GearCommandUnAimWeapon());
        }
        /// <summary>
        /// Re-requests hip-fire aim each frame while keepHip is true and the weapon is not aiming.
        /// It asks CanGearNDriverProcessCommand first, so a refused command is simply retried next
        /// frame.
        /// </summary>
        protected override void Update()
        {
            base.Update();

            if (keepHip && _RWeaponPropholder.CurrentAimType == AimType.NOT_AIMING &&
                _WeaponMan.CanGearNDriverProcessCommand(new GearCommandAimWeapon(AimType.HIPFIRE)))
                _WeaponMan.SendCommandToCurrentActiveGearNDriver(new GearCommandAimWeapon(AimType.HIPFIRE));
        }

        /// <summary>
        /// Runs the OnDestroy cleanup directly, without destroying this component.
        /// </summary>
        public override void OnRemoveLastActiveGear()
        {
            OnDestroy();
        }
        /// <summary>
        /// Destroys the left handle object and the bone helpers, which this driver owns.
        /// </summary>
        protected override void OnDestroy()
        {
            base.OnDestroy();
            if (LeftHandleOfWeapon)
            {
                Destroy(LeftHandleOfWeapon.gameObject);
            }
            if (RWeaponCharBones != null)
            {
                RWeaponCharBones.DestroyAll();
            }
        }

        //animation events on state machines
        public virtual void OnStateUpdateCurrentUser(AnimatorStateInfo stateInfo)
        {
            if (stateInfo.shortNameHash == state_IdleWithWeapon &&
                !AgentAnimator.IsInTransition(upperBodyLayerIndex))
            {
                if (IsAiming) SetLayerNIKWeightsToAim();
                else SetLayerNIKWeightsToIdle();
            }
        }
        /// <summary>
        /// Entering Empty ends the weapon's hold on the hands and layer weights. A stop that is
        /// waiting because the weapon could not stop quickly is reported here only if
        /// OnStoppedUsingOnCannotStopQuick is set, and stoppingUsing is cleared only in that case.
        /// </summary>
        public virtual void OnStateEnterCurrentUser(AnimatorStateInfo stateInfo)
        {
            if (stateInfo.shortNameHash == state_Empty)
            {
                if (rightHandIKMan) rightHandIKMan.ReleaseController(overrideID_1);
                if (leftHandIKMan) leftHandIKMan.ReleaseController(overrideID_1);
                if (animLWeightMan) animLWeightMan.ReleaseController(overrideID_1);
                if (stoppingUsing && OnStoppedUsingOnCannotStopQuick != null)
                {
                    OnStoppedUsingOnCannotStopQuick();
                    stoppingUsing = false;
                }
            }
        }
        /// <summary>
        /// Argument order is right arm, left arm, upper body, right hand, left hand. The first IK
        /// call zeroes both hints, and the second sets position and rotation, turning on only left
        /// hand IK when the weapon enables it on idle.
        /// </summary>
        private void SetLayerNIKWeightsToIdle()
        {
            SetLayerTargetWeights(_RWeaponPropholder.RightArmLWeightOnIdle,
                                 0, _RWeaponPropholder.UpperBodyLWeightOnIdle,
                                 _RWeaponPropholder.OverrideRightHandAnimation ? 1 : 0,
                                 _RWeaponPropholder.OverrideLeftHandAnimation ? 1 : 0);
            SetHandIKTargetWeights(0, 0, true);
            SetHandIKTargetWeights(0, _RWeaponPropholder.EnableLeftHandIKOnIdle ? 1 : 0, false);
        }
        /// <summary>
        /// Full right arm layer with no left arm or upper body layer, and full IK with hints on
        /// both hands, so the IK pose drives the aim.
        /// </summary>
        private void SetLayerNIKWeightsToAim()
        {
            SetLayerTargetWeights(1, 0, 0,
                                 _RWeaponPropholder.OverrideRightHandAnimation ? 1 : 0,
                                 _RWeaponPropholder.OverrideLeftHandAnimation ? 1 : 0);
            SetHandIKTargetWeights(1, 1, false);
            SetHandIKTargetWeights(1, 1, true);
        }
        public virtual void OnStateExitCurrentUser(AnimatorStateInfo stateInfo) { }




        /// <summary>
        /// Pull-out is always accepted at driver level.
        /// </summary>
        public override bool CanProcessCommand(GearCommandPullOutWeapon command)
        {
            return true;
        }
        /// <summary>
        /// The right hand targets the aim fixer helper that SetAimPosRot writes. The left hand
        /// targets the weapon's left handle, with its elbow hint placed from the user's idle data.
        /// </summary>
        public override void ProcessCommand(GearCommandPullOutWeapon command)
        {
            if (rightHandIKController != null && rightHandIKMan)
            {
                rightHandIKMan.OverrideController(overrideID_1,
                                                 GameManager.weaponOverridePriority,
                                                 rightHandIKController);
                rightHandIKController.TargetPosTransform = RWeaponCharBones.WeaponIKAimFixerTemp_NotToTouch;
                rightHandIKController.TargetRotTransform = RWeaponCharBones.WeaponIKAimFixerTemp_NotToTouch;
            }
            if (leftHandIKController != null && leftHandIKMan)
            {
                leftHandIKMan.OverrideController(overrideID_1, GameManager.weaponOverridePriority, leftHandIKController);
                leftHandIKController.TargetPosTransform = LeftHandleOfWeapon;
                leftHandIKController.TargetRotTransform = LeftHandleOfWeapon;
                RWeaponCharBones.LeftElbowHintFixerFw.localPosition = UserWeaponPosData.IdleLeftElbowHintPos;
                leftHandIKController.HintTargetPosTransform = RWeaponCharBones.LeftElbowHintFixerFw;
            }
            if (animLWeightMan) animLWeightMan.OverrideController(overrideID_1, GameManager.weaponOverridePriority, animLayerController);
            if (locomMan)
            {
                // With IDLE_ANIMATED the relaxed locomotion is used when it exists. Otherwise the
                // turned-weapon locomotion is used, if there is one.
                if (AgentWeaponProps.RWeaponProps.IdleLocomotionType == RangedWeaponLocomotionSelector.LocomotionType.IDLE_ANIMATED &&
                   locomControllerRelaxed != null)
                {
                    locomMan.OverrideController(overrideID_1, GameManager.weaponOverridePriority, locomControllerRelaxed);
                }
                else if (locomControllerTurnedWeapon != null)
                {
                    locomMan.OverrideController(overrideID_1,
                                                GameManager.weaponOverridePriority,
                                                locomControllerTurnedWeapon);
                }
            }
            if (coverController != null && coverMan) coverMan.OverrideController(overrideID_1, GameManager.weaponOverridePriority, coverController);
            SetLayerTargetWeights(1, _RWeaponPropholder.LeftHandLWeightPullOut,
                                 _RWeaponPropholder.UpperBodyLWeightPullout,
                                 _RWeaponPropholder.OverrideRightHandAnimation ? 1 : 0,
                                 _RWeaponPropholder.OverrideLeftHandAnimation ? 1 : 0);
        }

        /// <summary>
        /// Depends entirely on the owning controller's canHolster flag.
        /// </summary>
        public override bool CanProcessCommand(GearCommandHolsterWeapon command)
        {
            return _WeaponMan.controller.canHolster;
        }
        /// <summary>
        /// Only locomotion and cover are released here. Hand IK and layer weights stay overridden
        /// until OnStateEnterCurrentUser sees Empty. An aiming weapon is also sent an un-aim
        /// through the manager.
        /// </summary>
        public override void ProcessCommand(GearCommandHolsterWeapon command)
        {
            if (locomMan) locomMan.ReleaseController(overrideID_1);
            if (coverMan) coverMan.ReleaseController(overrideID_1);

            SetLayerTargetWeights(1,
                                 _RWeaponPropholder.LeftHandLWeightHolster,
                                 _RWeaponPropholder.UpperBodyLayerWeightHolster,
                                _RWeaponPropholder.OverrideRightHandAnimation ? 1 : 0,
                                 0);
            SetHandIKTargetWeights(0, 0, false);
            SetHandIKTargetWeights(0, 0, true);
            if (_RWeaponPropholder.IsAiming && CurrentGearOwner.GetComponent<WeaponManager>())
            {
                CurrentGearOwner.GetComponent<WeaponManager>()
                    .SendCommandToCurrentActiveGearNDriver(new GearCommandUnAimWeapon());
            }
        }


        /// <summary>
        /// Aiming is always accepted at driver level.
        /// </summary>
        public virtual bool CanProcessCommand(GearCommandAimWeapon command)
        {
            return true;
        }
        public virtual void ProcessCommand(GearCommandAimWeapon command)
        {








            if (coverController != null) coverController.CanCover = true;
            // Any aim type other than BLINDUP uses the hip-fire and sight look props.
            LookIKProps aimLookIKProps = lookIKPropsAimHipFireSight;
            if (command.AimType == AimType.HIPFIRE) aimLookIKProps = lookIKPropsAimHipFireSight;
            else if (command.AimType == AimType.SIGHT)
            {
                if (coverController != null) coverController.CanCover = true;
                aimLookIKProps = lookIKPropsAimHipFireSight;
            }
            else if (command.AimType == AimType.BLINDUP)
            {
                aimLookIKProps = lookIKPropsBlindAimUp;
            }

            if (lookIKController != null) lookIKController.SerializedProps = aimLookIKProps;

            // While aiming, both elbow hints follow the temp elbow transforms that SetAimPosRot
            // positions.
            if (rightHandIKController != null)
                rightHandIKController.HintTargetPosTransform = RWeaponCharBones.WeaponIKRightElbowFixerTemp_NotToTouch;
            if (leftHandIKController != null)
                leftHandIKController.HintTargetPosTransform = RWeaponCharBones.WeaponIKLeftElbowFixerTemp_NotToTouch;
            TargetAimFixer = UserWeaponPosData.GetAimPosFixer(command.AimType);
            // The first aim, or the first aim after right hand IK finished disabling, copies the
            // target and sets the lerper to 1, so the blend ends after one pass. Any other aim
            // restarts the blend from 0 toward the new fixer.
            if (currentAimFixer == null || rightHandIKDisabled)
            {
                currentAimFixer = new XmlSerializeDeserialize.AimPositionFixer(TargetAimFixer);
                aimPosLerper = 1;
                rightHandIKDisabled = false;
            }
            else aimPosLerper = 0;
            if (smoothSetAimPos != null) StopCoroutine(smoothSetAimPos);
            smoothSetAimPos = StartCoroutine(SmoothSetAimPos());
            // Writes the IK targets at once, so the first frame does not use stale positions.
            SetAimPosRot();



            // Look IK and locomotion are pushed one and two below the weapon priority. The cast to
            // short is needed because the subtraction yields an int.
            if (lookIKController != null && lookIKMan)
                lookIKMan.OverrideController(overrideID_2,
                                            (short)(GameManager.weaponOverridePriority - 1),
                                            lookIKController);


            if (locomControllerTurnedWeapon != null && locomMan)
                locomMan.OverrideController(overrideID_2,
                                            (short)(GameManager.weaponOverridePriority - 2),
                                            locomControllerTurnedWeapon);
            // Set after the overrides, so listeners of OnRangedWeaponAim see the weapon already
            // aiming.
            IsAiming = true;



            if (_WeaponMan.WeaponEvents.OnRangedWeaponAim != null)
                _WeaponMan.WeaponEvents.OnRangedWeaponAim(command.AimType);
        }
        /// <summary>
        /// Depends on the owning controller's canUnAimWeapon flag.
        /// </summary>
        public virtual bool CanProcessCommand(GearCommandUnAimWeapon command)
        {
            return _WeaponMan.controller.canUnAimWeapon;
        }
        /// <summary>
        /// Releases only the overrideID_2 overrides. The pull-out overrides under overrideID_1 stay
        /// in place.
        /// </summary>
        public virtual void ProcessCommand(GearCommandUnAimWeapon command)
        {
            if (lookIKMan) lookIKMan.ReleaseController(overrideID_2);
            if (locomMan) locomMan.ReleaseController(overrideID_2);
            if (coverController != null) coverController.CanCover = true;
            IsAiming = false;

            if (_WeaponMan.WeaponEvents.OnRangedWeaponUnAim != null)
                _WeaponMan.WeaponEvents.OnRangedWeaponUnAim();
        }

        /// <summary>
        /// Fire is always accepted and, here, does nothing. Subclasses add the behaviour.
        /// </summary>
        public virtual bool CanProcessCommand(GearCommandFireWeapon command)
        {
            return true;
        }
        public virtual void ProcessCommand(GearCommandFireWeapon command) { }

        /// <summary>
        /// Reload is allowed only when the owning controller's canReload is true.
        /// </summary>
        public virtual bool CanProcessCommand(GearCommandReloadWeapon command)
        {
            if (_WeaponMan.controller.canReload) return true;
            return false;
        }
        /// <summary>
        /// Both arm layers are full and IK is off, so the reload animation drives the hands. The
        /// left hand layer weight is 0.
        /// </summary>
        public virtual void ProcessCommand(GearCommandReloadWeapon command)
        {
            SetLayerTargetWeights(1, 1, _RWeaponPropholder.UpperBodyLWeightOnReload, 1, 0);
            SetHandIKTargetWeights(0, 0, false);
            SetHandIKTargetWeights(0, 0, true);
        }











        /// <summary>
        /// Parents the weapon under the right hand fixer with its components still disabled.
        /// Zeroing the weapon's local transform makes the fixer's user-specific offset the weapon's
        /// exact grip pose.
        /// </summary>
        public virtual void CurrentUserPullingOutHandOnWeapon01()
        {
            var thisT = transform;
            Detacher(false, RWeaponCharBones.RightHandFixer);

            if (RWeaponCharBones.RightHandFixer)
            {
                RWeaponCharBones.RightHandFixer.localPosition = UserWeaponPosData.AnimRightHandPos;
                RWeaponCharBones.RightHandFixer.localRotation = UserWeaponPosData.AnimRightHandRot;
                thisT.localPosition = Vector3.zero;
                thisT.localRotation = Quaternion.identity;
            }

            SetHandIKTargetWeights(0, _RWeaponPropholder.EnableLeftHandIKOnPullOut ? 1 : 0, false);
        }
        /// <summary>
        /// Hides and unparents the weapon, then clears left hand IK and every layer weight this
        /// driver sets.
        /// </summary>
        public virtual void CurrentUserHolsteringHandOffWeapon01()
        {
            Attacher();
            SetHandIKTargetWeights(0, 0, false);
            SetLayerTargetWeights(0, 0, 0, 0, 0);
        }
        /// <summary>
        /// Moves the left hand fixer to the user's clip grab pose, if the fixer exists.
        /// </summary>
        public virtual void CurrentUserReloadingHandOnClip01()
        {
            if (RWeaponCharBones.LeftHandFixer)
            {
                RWeaponCharBones.LeftHandFixer.localPosition = UserWeaponPosData.ClipLeftHandPos;
                RWeaponCharBones.LeftHandFixer.localRotation = UserWeaponPosData.ClipLeftHandRot;
            }
        }
        public virtual void CurrentUserReloadingClipToWeapon01() { }
        public virtual void CurrentUserReloadingReloadDone01() { }




        /// <summary>
        /// A pulled-out weapon cannot give way at once and has to go through the holster path.
        /// </summary>
        public override bool CanStopUsingQuickForAnotherGearToKickIn()
        {
            if (this._RWeaponPropholder.IsPulledOut)
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Starts the holster retry loop at most once while a stop is pending.
        /// </summary>
        public override void StopQuickOrStartStoppingUsing()
        {
            if (this._RWeaponPropholder.IsPulledOut && !this.stoppingUsing)
            {
                StartCoroutine(KeepTryHolster());
                this.stoppingUsing = true;
            }
        }

        /// <summary>
        /// Applies the same weight to both hands' controllers, and the isHint flag is passed
        /// through to them. Callers use one call with false and one with true to cover both
        /// settings.
        /// </summary>
        protected void SetHandIKTargetWeights(float right, float left, bool isHint = false)
        {
            if (rightHandIKController != null) rightHandIKController.SetHandIKTargetWeightsPosRot(right, isHint);
            if (leftHandIKController != null) leftHandIKController.SetHandIKTargetWeightsPosRot(left, isHint);
        }
        /// <summary>
        /// Returns without effect if there is no layer controller or requested props, and skips any
        /// layer whose props are missing.
        /// </summary>
        protected void SetLayerTargetWeights(float rightArmLayerWeight,
                                            float leftArmLayerWeight,
                                            float upperBodyLayerWeight,
                                            float rightHandLayerWeight,
                                            float leftHandLayerWeight)
        {
            if (animLayerController == null ||
                animLayerController.RequestedAnimLayerProps == null) return;

            var upperL = animLayerController.RequestedAnimLayerProps.GetLayerProps(upperBodyLayerIndex);
            var rightL = animLayerController.RequestedAnimLayerProps.GetLayerProps(rightArmLayerIndex);
            var leftL = animLayerController.RequestedAnimLayerProps.GetLayerProps(leftArmLayerIndex);

            var rightHandL = animLayerController.RequestedAnimLayerProps.GetLayerProps(rightHandLayerIndex);
            var leftHandL = animLayerController.RequestedAnimLayerProps.GetLayerProps(leftHandLayerIndex);
            if (upperL != null) upperL.LayerTargetWeight = upperBodyLayerWeight;
            if (rightL != null) rightL.LayerTargetWeight = rightArmLayerWeight;
            if (leftL != null) leftL.LayerTargetWeight = leftArmLayerWeight;



            // A hand layer stays at 0 unless the weapon overrides that hand's animation. For
            // example, reload passes 1 for the right hand, but the layer stays 0 when
            // OverrideRightHandAnimation is false.
            if (rightHandL != null) rightHandL.LayerTargetWeight = _RWeaponPropholder.OverrideRightHandAnimation ? rightHandLayerWeight : 0;
            if (leftHandL != null) leftHandL.LayerTargetWeight = _RWeaponPropholder.OverrideLeftHandAnimation ? leftHandLayerWeight : 0;
        }

        /// <summary>
        /// With no argument, the data is looked up in the position database by the weapon's
        /// PosDataID and the agent's user name. If nothing is found, default data built for the
        /// IDLE_ANIMATED locomotion type is used.
        /// </summary>
        public void ReloadUserWeaponPosData(XmlSerializeDeserialize.RangedWeaponPositionData pd = null)
        {
            UserWeaponPosData = pd == null ? XmlSerializeDeserialize.GetRangedWeaponPositionsForSingleCharacter(XmlSerializeDeserialize.RWeaponPosDb,
                                                                                _RWeaponPropholder.PosDataID,
                                                                                AgentWeaponProps.AgentWeaponUserName)
                                                                                : pd;


            if (UserWeaponPosData == null)
            {
                Debug.Log("User weapon data not found, you can create by using " + (typeof(RangedWeaponCharacterPosFixEditorOnlyHelper)));
                UserWeaponPosData = new XmlSerializeDeserialize.RangedWeaponPositionData((int)RangedWeaponLocomotionSelector.LocomotionType.IDLE_ANIMATED);
            }
        }

        private void OnRightHandIKDisabled()
        {
            rightHandIKDisabled = true;
        }

        /// <summary>
        /// LookAngleHV's local position stores two look angles as x and y. They are swapped into
        /// vertical-first order for the look IK.
        /// </summary>
        protected void UpdateAimLookIKAdditionalAngles()
        {
            if (lookIKController != null && AgentWeaponProps != null)
            {
                lookIKController.additionalVHAngles = new Vector2(RWeaponCharBones.LookAngleHV.localPosition.y,
                                    RWeaponCharBones.LookAngleHV.localPosition.x);
            }
        }

        /// <summary>
        /// Writes the blended aim pose into the temp helper transforms. The right hand IK target
        /// follows the aim helper, and the elbow hints follow the elbow helpers. A zero spread
        /// skips building an Euler rotation.
        /// </summary>
        protected void SetAimPosRot()
        {
            var spreadQuat = _RWeaponPropholder.weaponArmSpread == Vector3.zero ? Quaternion.identity : (Quaternion.Euler(_RWeaponPropholder.weaponArmSpread));
            Vector3 aimP, leftElbowP, rightElbowP;
            Quaternion aimR;
            var targetAnglesHV = GetTargetAimPosAnglesVH();
            GetAimPosRot(out aimP, out aimR, out leftElbowP, out rightElbowP, targetAnglesHV);
            RWeaponCharBones.WeaponIKAimFixerTemp_NotToTouch.localPosition = aimP;
            RWeaponCharBones.WeaponIKAimFixerTemp_NotToTouch.localRotation = (aimR) * spreadQuat;
            RWeaponCharBones.WeaponIKLeftElbowFixerTemp_NotToTouch.localPosition = leftElbowP;
            RWeaponCharBones.WeaponIKRightElbowFixerTemp_NotToTouch.localPosition = rightElbowP;
        }

        /// <summary>
        /// Returns zero when there are no agent weapon props. Otherwise each angle is clamped to
        /// ±55; for example, (70, -80) becomes (55, -55).
        /// </summary>
        public UnityEngine.Vector2 GetTargetAimPosAnglesVH()
        {
            if (AgentWeaponProps == null) return Vector2.zero;
            var ang = TargetAnglesVH;
            float estimatedErrorAngle = 0;
            ang.y += estimatedErrorAngle;


            return new Vector2(Mathf.Clamp(ang.x, estimatedAimAngleMinMaxVertical.x, estimatedAimAngleMinMaxVertical.y),
                                   Mathf.Clamp(ang.y, estimatedAimAngleMinMaxHorizontal.x, estimatedAimAngleMinMaxHorizontal.y));
        }
        /// <summary>
        /// When not aiming, all outputs are identity or zero and _curAimAngle keeps its last value.
        /// </summary>
        protected void GetAimPosRot(out Vector3 aimPos,
                                    out Quaternion aimRot,
                                    out Vector3 leftElbowPos,
                                    out Vector3 rightElbowPos,
                                    Vector2 targetAnglesVH)
        {
            aimPos = Vector3.zero;
            aimRot = Quaternion.identity;
            leftElbowPos = Vector3.zero;
            rightElbowPos = Vector3.zero;
            if (AgentWeaponProps != null && _RWeaponPropholder.IsAiming && AgentTransform)
            {
                _curAimAngle = Vector2.SmoothDamp(_curAimAngle, targetAnglesVH, ref curAimAngleVel,
                                                    aimAngleDampTime, float.PositiveInfinity, Time.deltaTime);
                Vector3 pos, elP, erP;
                Vector3 verticalAimFixerFw,
                        horizontalXAimFixerFw,
                        verticalElbowLFixerFw,
                        verticalElbowRFixerFw,
                         horizontalAELFixerFw,
                         horizontalAERFixerFw;


                Quaternion aR, hAF;

                float v,
                        hx;


                // A negative vertical angle blends toward the Down fixers and a positive one
                // toward Up. The weight is the angle's fraction of the limit on that side.
                if (_curAimAngle.x < 0)
                {
                    verticalAimFixerFw = RWeaponCharBones.AimFixerDown.localPosition;
                    hAF = RWeaponCharBones.AimFixerDown.localRotation;
                    verticalElbowLFixerFw = RWeaponCharBones.LeftElbowHintFixerDown.localPosition;
                    verticalElbowRFixerFw = RWeaponCharBones.RightElbowHintFixerDown.localPosition;
                    v = Mathf.Abs(_curAimAngle.x / estimatedAimAngleMinMaxVertical.x);//lerp min aims
                }
                else
                {
                    verticalAimFixerFw = RWeaponCharBones.AimFixerUp.localPosition;
                    hAF = RWeaponCharBones.AimFixerUp.localRotation;
                    verticalElbowLFixerFw = RWeaponCharBones.LeftElbowHintFixerUp.localPosition;
                    verticalElbowRFixerFw = RWeaponCharBones.RightElbowHintFixerUp.localPosition;
                      v = Mathf.Abs(_curAimAngle.x / estimatedAimAngleMinMaxVertical.y);//lerp max aims
                }




                // The vertical blend runs from the forward fixers toward the chosen vertical ones.
                // Vector3.Lerp clamps the weight to the range 0 to 1.
                pos = Vector3.Lerp(RWeaponCharBones.AimFixerFw.localPosition, verticalAimFixerFw, v);
                aR = Quaternion.Lerp(RWeaponCharBones.AimFixerFw.localRotation, hAF, v);
                elP = Vector3.Lerp(RWeaponCharBones.LeftElbowHintFixerFw.localPosition, verticalElbowLFixerFw, v);
                erP = Vector3.Lerp(RWeaponCharBones.RightElbowHintFixerFw.localPosition, verticalElbowRFixerFw, v);

                // The same selection is made horizontally: a negative angle goes Left and a
                // positive one Right. hAF is reused here for the horizontal rotation.
                if (_curAimAngle.y < 0)
                {
                    horizontalXAimFixerFw = RWeaponCharBones.AimFixerLeft.localPosition;
                    hAF = RWeaponCharBones.AimFixerLeft.localRotation;
                    horizontalAELFixerFw = RWeaponCharBones.LeftElbowHintFixerLeft.localPosition;
                    horizontalAERFixerFw = RWeaponCharBones.RightElbowHintFixerLeft.localPosition;
                    hx = Mathf.Abs(_curAimAngle.y / estimatedAimAngleMinMaxHorizontal.x);//lerp min aims
                }
                else
                {
                    horizontalXAimFixerFw = RWeaponCharBones.AimFixerRight.localPosition;
                    hAF = RWeaponCharBones.AimFixerRight.localRotation;
                    horizontalAELFixerFw = RWeaponCharBones.LeftElbowHintFixerRight.localPosition;
                    horizontalAERFixerFw = RWeaponCharBones.RightElbowHintFixerRight.localPosition;
                    hx = Mathf.Abs(_curAimAngle.y / estimatedAimAngleMinMaxHorizontal.y);//lerp max aims

                }



                Vector3 hPos = Vector3.Lerp(RWeaponCharBones.AimFixerFw.localPosition,
                                   horizontalXAimFixerFw,
                                   hx);

                Quaternion hR = Quaternion.Lerp(
                    RWeaponCharBones.AimFixerFw.localRotation,
                    hAF,
                    hx);

                Vector3 hElP = Vector3.Lerp(
                      RWeaponCharBones.LeftElbowHintFixerFw.localPosition,
                    horizontalAELFixerFw,
                     hx);

                Vector3 hErP = Vector3.Lerp(
                    RWeaponCharBones.RightElbowHintFixerFw.localPosition,
                    horizontalAERFixerFw,
                    hx);

                // The vertical and horizontal results are averaged evenly. For example, with
                // angles (-27.5, 55) the position is halfway between the Fw-to-Down midpoint and
                // the Right fixer.
                aimPos = Vector3.Lerp(pos, hPos, 0.5f);
                aimRot = Quaternion.Lerp(aR, hR, 0.5f);
                leftElbowPos = Vector3.Lerp(elP, hElP, 0.5f);
                rightElbowPos = Vector3.Lerp(erP, hErP, 0.5f);
            }
        }

        /// <summary>
        /// Each refused attempt waits one frame and then starts a fresh copy of this coroutine, so
        /// holstering is retried every frame until the manager accepts it.
        /// </summary>
        public IEnumerator KeepTryHolster()
        {
            if (!CurrentGearOwner)
            {
                yield return null;
            }
            WeaponManager _weaponMan = CurrentGearOwner.GetComponent<WeaponManager>();
            if (!_weaponMan)
            {
                yield return null;
            }
            if (!_weaponMan.CanGearNDriverProcessCommand(new GearCommandHolsterWeapon()))
            {
                yield return null;
                StartCoroutine(KeepTryHolster());
            }
            else
            {
                _weaponMan.SendCommandToCurrentActiveGearNDriver(new GearCommandHolsterWeapon());
            }
            yield break;
        }

        /// <summary>
        /// The do-while runs at least once. With the lerper already at 1, it applies the target
        /// once, yields, and ends because 1 is at least aim_Pos_Eps.
        /// </summary>
        private IEnumerator SmoothSetAimPos()
        {
            if (currentAimFixer == null)
            {
                yield return null;
            }
            do
            {
                // SmoothDamp is called without an explicit delta, which makes it use
                // Time.deltaTime.
                aimPosLerper = Mathf.SmoothDamp(aimPosLerper, 1, ref aimPosLerperVel, aimPosDampTime);
                currentAimFixer.Lerp01(TargetAimFixer, aimPosLerper);
                SetAimFollowPositionsFromFixer(RWeaponCharBones, currentAimFixer);
                yield return null;
            }
            while (aimPosLerper < aimPos_Eps);
            yield break;
        }




        /// <summary>
        /// Copies one fixer's values onto the helper transforms that GetAimPosRot reads. The two
        /// look angles go into LookAngleHV's local position with z left at 0.
        /// </summary>
        public static void SetAimFollowPositionsFromFixer(RangedWeaponCharacterBones _weaponCharBones, XmlSerializeDeserialize.AimPositionFixer _aimFixer)
        {
            _weaponCharBones.AimFixerUp.localPosition = _aimFixer.AimUpPos;
            _weaponCharBones.AimFixerFw.localPosition = _aimFixer.AimFwPos;
            _weaponCharBones.AimFixerDown.localPosition = _aimFixer.AimDownPos;
            _weaponCharBones.AimFixerLeft.localPosition = _aimFixer.AimLeftPos;
            _weaponCharBones.AimFixerRight.localPosition = _aimFixer.AimRightPos;
            _weaponCharBones.AimFixerUp.localRotation = _aimFixer.AimUpRot;
            _weaponCharBones.AimFixerFw.localRotation = _aimFixer.AimFwRot;
            _weaponCharBones.AimFixerDown.localRotation = _aimFixer.AimDownRot;
            _weaponCharBones.AimFixerLeft.localRotation = _aimFixer.AimLeftRot;
            _weaponCharBones.AimFixerRight.localRotation = _aimFixer.AimRightRot;
            _weaponCharBones.LeftElbowHintFixerUp.localPosition = _aimFixer.AimUpLeftElbowHintPos;
            _weaponCharBones.LeftElbowHintFixerFw.localPosition = _aimFixer.AimFwLeftElbowHintPos;
            _weaponCharBones.LeftElbowHintFixerDown.localPosition = _aimFixer.AimDownLeftElbowHintPos;
            _weaponCharBones.LeftElbowHintFixerLeft.localPosition = _aimFixer.AimLeftLeftElbowHintPos;
            _weaponCharBones.LeftElbowHintFixerRight.localPosition = _aimFixer.AimRightLeftElbowHintPos;
            _weaponCharBones.RightElbowHintFixerUp.localPosition = _aimFixer.AimUpRightElbowHintPos;
            _weaponCharBones.RightElbowHintFixerFw.localPosition = _aimFixer.AimFwRightElbowHintPos;
            _weaponCharBones.RightElbowHintFixerDown.localPosition = _aimFixer.AimDownRightElbowHintPos;
            _weaponCharBones.RightElbowHintFixerLeft.localPosition = _aimFixer.AimLeftRightElbowHintPos;
            _weaponCharBones.RightElbowHintFixerRight.localPosition = _aimFixer.AimRightRightElbowHintPos;
            _weaponCharBones.LookAngleHV.localPosition = new Vector3(_aimFixer.LookAngleHV.x, _aimFixer.LookAngleHV.y);
        }



        /// <summary>
        /// Empty hook for subclasses.
        /// </summary>
        public virtual void OnCancelReload() { }







        #region _DEBUG_
        public bool _DEBUG_KeepTryAim = false, _DEBUG_UnAim = false;
        #endregion _DEBUG_
    }
}
