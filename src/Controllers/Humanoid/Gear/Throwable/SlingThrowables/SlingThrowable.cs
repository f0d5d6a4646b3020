/*
 * Moves a throwable item held on a sling through pull-out, throw and cancel by writing the
 * animator integer Throw (1, 2 and 3) and following progress through animator state callbacks. A
 * pull-out command sets IsPulling, entering the ReadyIdle state turns that into Pulled, and a
 * throw command then sets IsThrowing until the Empty state is entered. Hand-on and hand-off
 * animation events, subscribed once the cloned gear has its owner, go to an optional
 * SlingThrowableDriver on the same object. Pin and throw sounds play at the item's position.
 * Inspector fields supply IDs and tuning values that other code reads through the read-only
 * properties.
 */
using Assets.IntenseTPS.Scripts.Audio;
using Assets.IntenseTPS.Scripts.Common;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.IntenseTPS.Scripts.Controllers.Humanoid.Gear.Throwable.SlingThrowables
{
    public abstract class SlingThrowable : ThrowableBase, IGearCommandHandler<GearCommandThrowSlingThrowable>
    {
        /// <summary>
        /// These are hashed once so that animator writes and state comparisons skip string lookups.
        /// Throw is an integer parameter, and the other two are state short names compared with
        /// shortNameHash.
        /// </summary>
        public static readonly int param_Throw = Animator.StringToHash("Throw");
        public static readonly int state_Empty = Animator.StringToHash("Empty");
        public static readonly int state_ReadyIdle = Animator.StringToHash("ReadyIdle");

        [Serializable]
        public class SlingThrowableSounds
        {
            public List<AudioSource> throws;
            public List<AudioSource> pins;
            public List<AudioSource> explosions;
            public List<AudioSource> collisions;
        }

        public Faction self;
        public bool player;
        [SerializeField] private SlingThrowableSounds sounds;
        [SerializeField] private string animatorLayerPropsID;
        [SerializeField] private string locomotionPropsID;
        [SerializeField] private string lookIKPropsID;
        [Range(0f, 1f)]
        [SerializeField] private float lookIKWeight;
        [SerializeField] public int PosDataID;
        [SerializeField] private LayerMask throwableEnableLayerMask;
        [SerializeField] private string rightHandIKPropsID = "Throwable";
        [SerializeField] private string leftHandIKPropsID = "Throwable";
        [SerializeField] private string playerTPCamPropsID = "Throw";
        [SerializeField] private bool showPlayerThrowPath = true;
        [Range(0.01f, 1f)] [SerializeField] private float lineRendererResolution = 0.01f;
        [SerializeField] private float throwSpeed = 10f;
        [SerializeField]
        private Vector2 throwVerticalAngle = new Vector2(5f, 45f);
        [SerializeField]
        private Vector2 throwDistance = new Vector2(0.5f, 50f);
        [Range(0f, 1f)]
        [SerializeField] private float throwUpperBodyLWeightOnPull = 0.5f;
        [Range(0f, 1f)]
        [SerializeField] private float throwLeftArmLWeightOnPull = 0.5f;
        [Range(-90f, 90f)]
        [SerializeField] private float locomotionAdditionalTurnAngle = 20f;
        [SerializeField] private float aiWaitsToAimTime = 1f;
        /// <summary>
        /// This is true only after ReadyIdle has been entered and before the next state change,
        /// while no pull or throw is underway. It gates both the throw command and CancelThrow.
        /// </summary>
        public bool IsReadyToThrow => !IsPulling && !IsThrowing && Pulled && !CancellingThrow;
        protected Transform ttransform { get; private set; }
        public bool IsPulling { get; private set; }
        public bool IsThrowing { get; private set; }
        public bool Pulled { get; private set; }
        public SlingThrowableSounds Sounds => sounds;
        public LayerMask ThrowableEnableLayerMask => throwableEnableLayerMask;
        public string AnimatorLayerPropsID => animatorLayerPropsID;
        public string LocomotionPropsID => locomotionPropsID;
        public string LookIKPropsID => lookIKPropsID;
        public float LookIKWeight => lookIKWeight;
        public float LocomotionAdditionalTurnAngle => locomotionAdditionalTurnAngle;
        public string RightHandIKPropsID => rightHandIKPropsID;
        public string LeftHandIKPropsID => leftHandIKPropsID;
        public float AiWaitsToAimTime => aiWaitsToAimTime;
        public string PlayerTPCamPropsID => playerTPCamPropsID;
        public bool ShowPlayerThrowPath => showPlayerThrowPath;
        public float LineRendererResolution => lineRendererResolution;
        public float ThrowSpeed => throwSpeed;
        public Vector2 ThrowVerticalAngle => throwVerticalAngle;
        public Vector2 ThrowDistance => throwDistance;
        public float ThrowUpperBodyLWeightOnPull => throwUpperBodyLWeightOnPull;
        public float ThrowLeftArmLWeightOnPull => throwLeftArmLWeightOnPull;
        public SlingThrowableDriver SlingThrowableDriver { get; private set; }
        public bool CancellingThrow { get; private set; }
        public bool IsThrownClone { get; set; }
        public Action OnExplode { get; set; }

        /// <summary>
        /// The pull-out and throw commands reset these one-shot guards, so repeated hand events
        /// within one cycle reach the driver and pin sound only once.
        /// </summary>
        private bool _handOnThrowableCalled;
        private bool _handOffThrowableCalled;

        protected override void Awake()
        {
            base.Awake();
            // The cached transform gives the position and parent used when playing sounds.
            ttransform = GetComponent<Transform>();
        }

        /// <summary>
        /// The empty lifecycle and physics message hooks from here on exist for subclasses to
        /// override, and Unity invokes them by name.
        /// </summary>
        protected virtual void Start()
        {

        }

        protected virtual void Update()
        {

        }

        protected virtual void OnCollisionEnter(Collision collision)
        {

        }

        protected virtual void OnCollisionStay(Collision collision)
        {

        }

        protected virtual void OnCollisionExit(Collision collision)
        {

        }

        protected virtual void OnTriggerEnter(Collider other)
        {

        }

        protected virtual void OnTriggerStay(Collider other)
        {

        }

        protected virtual void OnTriggerExit(Collider other)
        {

        }

        public override void OnAfterCloneGearOwnerSet()
        {
            base.OnAfterCloneGearOwnerSet();
            // The driver is optional, and each later call to it is guarded by a Unity null check.
            SlingThrowableDriver = GetComponent<SlingThrowableDriver>();
            // Without throwable events the hand callbacks never fire, so the driver is not told
            // about hand-on or hand-off.
            if (ThrowableEvents != null)
            {
                ThrowableEvents.OnHandOnThrowable += OnHandOnThrowable;
                ThrowableEvents.OnHandOffThrowable += OnHandOffThrowable;
            }
        }

        public override void OnStateEnterCurrentUser(AnimatorStateInfo stateInfo)
        {
            // Any state other than ReadyIdle clears Pulled, so once a throw or cancel animation
            // leaves ReadyIdle the item is no longer ready. For example, pull-out sets Throw to 1,
            // and entering ReadyIdle then gives Pulled true and IsPulling false.
            if(stateInfo.shortNameHash == state_ReadyIdle)
            {
                IsPulling = false;
                Pulled = true;
            }
            else
            {
                Pulled = false;
            }

            // Reaching Empty ends the throw, which lets the pull-out command be accepted again.
            if(stateInfo.shortNameHash == state_Empty)
            {
                IsThrowing = false;
            }
        }

        public override bool CanProcessCommand(GearCommandPullOutThrowable command)
        {
            // Only an idle item can be pulled out: nothing may be in progress, and it must not
            // already be readied.
            return !IsThrowing && !IsPulling && !Pulled && !CancellingThrow;
        }

        public override void ProcessCommand(GearCommandPullOutThrowable command)
        {
            IsPulling = true;
            AgentAnimator.SetInteger(param_Throw, 1);
            // The item object is activated here, at the start of the pull.
            gameObject.SetActive(true);
            _handOnThrowableCalled = false;
        }

        public bool CanProcessCommand(GearCommandThrowSlingThrowable command)
        {
            return IsReadyToThrow;
        }

        public void ProcessCommand(GearCommandThrowSlingThrowable command)
        {
            // Listeners hear about the throw before the flags and animator change, and the
            // null-conditional call needs no subscriber.
            ThrowableEvents.OnThrowSlingThrowable?.Invoke();
            IsThrowing = true;
            AgentAnimator.SetInteger(param_Throw, 2);
            _handOffThrowableCalled = false;
            // The throw sound is picked from the throws list and played at the item's position
            // under its parent.
            MonoBasedInventoryGear.PlayRandomSound(ttransform.position, sounds.throws, ttransform.parent, PlayingAudioType.NULL, null);
        }

        protected virtual void OnHandOnThrowable()
        {
            if (_handOnThrowableCalled)
                return;

            _handOnThrowableCalled = true;

            if (SlingThrowableDriver)
            {
                SlingThrowableDriver.OnHandOnThrowable();
            }
            // The Unity null check on the cached transform skips the pin sound if the transform is
            // missing or destroyed.
            if(ttransform)
                MonoBasedInventoryGear.PlayRandomSound(ttransform.position, sounds.pins, ttransform.parent, PlayingAudioType.NULL, null);
        }

        protected virtual void OnHandOffThrowable()
        {
            if (_handOffThrowableCalled)
                return;

            _handOffThrowableCalled = true;

            if (SlingThrowableDriver)
            {
                SlingThrowableDriver.OnHandOffThrowable();
            }
        }

        public virtual void CancelThrow()
        {
            // Cancel is ignored unless the item is ready. No flags change here; Pulled clears once
            // the animator leaves ReadyIdle.
            if (!IsReadyToThrow)
                return;

            AgentAnimator.SetInteger(param_Throw, 3);

            if (SlingThrowableDriver)
            {
                SlingThrowableDriver.OnCancelThrow();
            }
        }
    }
}
