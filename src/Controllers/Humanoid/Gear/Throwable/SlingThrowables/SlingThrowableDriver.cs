/*
 * Drives a throwable held in the agent's left hand and takes over the owner's animation, movement,
 * weapon, cover and IK systems while it is out. Awake builds one controller per manager found on
 * the owner and parents this object to a helper transform on the left-hand bone, posed from
 * per-user position data; LateAwake then hides it. Pulling the throwable out installs every
 * controller as an override under one shared ID, and hand-off or cancel releases them. Static
 * helpers compute a ballistic point path and move a projectile along it, one segment per frame.
 */
using Assets.IntenseTPS.Scripts.Audio;	
using Assets.IntenseTPS.Scripts.Common;	
using Assets.IntenseTPS.Scripts.Controllers.Humanoid.Cover;
using Assets.IntenseTPS.Scripts.Controllers.Humanoid.Gear.Weapon;
using Assets.IntenseTPS.Scripts.Controllers.Humanoid.Locomotion;
using Assets.IntenseTPS.Scripts.Controllers.Humanoid.LookIK;
using Assets.IntenseTPS.Scripts.Controllers.Humanoid.LimbIK;
using Assets.IntenseTPS.Scripts.Inventory;
using Assets.IntenseTPS.Scripts.Other;
using System.Collections;	
using System.Collections.Generic;	
using UnityEngine;	
using UnityEngine.Assertions;	
using UnityEngine.Events;
 
namespace Assets.IntenseTPS.Scripts.Controllers.Humanoid.Gear.Throwable.SlingThrowables
{
    public abstract class SlingThrowableDriver : ThrowableDriver,
        IGearCommandHandler<GearCommandThrowSlingThrowable>
    {
        /// <summary>
        /// One key for every OverrideController and ReleaseController call, so RemoveOverriders
        /// undoes exactly what ProcessCommand installed.
        /// </summary>
        protected static readonly string overrideID = "ThrowOverride";

        #region Controllers
        /// <summary>
        /// Each manager is fetched from the gear owner in Awake, and its controller is created only
        /// when the manager exists, so either field may stay null.
        /// </summary>
        protected AnimatorLayerWeightManager animLWeightMan;
        protected AnimLayerController animLayerController;
        protected CoverManager coverMan;
            protected CoverController coverController;
        protected LocomotionManager locomMan;
            protected LocomotionController locomController;
        protected WeaponManager weaponMan;
            protected WeaponManagerController weaponController;
        protected LookIKManager lookIKMan;
            protected LookIKController lookIKController;
        protected LimbIKManager rightHandIKMan;
            protected LimbIKController rightHandIKController;
        protected LimbIKManager leftHandIKMan;
            protected LimbIKController leftHandIKController;
        #endregion

        #region Properties
        public SlingThrowable _SlingThrowable { get; private set; }
        /// <summary>
        /// Empty helper under the left-hand bone that this object hangs from; its local pose is the
        /// per-user hand offset.
        /// </summary>
        public Transform TempLeftHandFixer { get; private set; }
        public XmlSerializeDeserialize.SlingThrowablePositionData UserSlingThrowablePosData { get; internal set; }
        #endregion

        #region Initialize
        protected override void Awake()
        {
            base.Awake();

            // Every later step reads the SlingThrowable's settings, so without one the driver
            // removes itself and skips setup.
            _SlingThrowable = GetComponent<SlingThrowable>();
            if (!_SlingThrowable)
            { Destroy(this); return; }

            animLWeightMan = CurrentGearOwner.GetComponent<AnimatorLayerWeightManager>();
            if (!animLWeightMan) { }
            else
            {
                animLayerController = animLWeightMan.CreateController(_SlingThrowable.AnimatorLayerPropsID);
            }
            if (animLayerController != null)
            {
                // The arrays pair by index: layers 2 to 6 get weight 0, layer 7 gets the
                // upper-body pull weight and layer 8 the left-arm pull weight.
                animLayerController.SetLayerTargetWeights(new int[] { 2, 3, 4, 5, 6, 7, 8 },
                                                        new float[] { 0, 0, 0, 0, 0, _SlingThrowable.ThrowUpperBodyLWeightOnPull, _SlingThrowable.ThrowLeftArmLWeightOnPull });
            }

            coverMan = CurrentGearOwner.GetComponent<CoverManager>();
            if (!coverMan) { }
            else
            {
                coverController = coverMan.CreateSelfDisablerController();
            }

            locomMan = CurrentGearOwner.GetComponent<LocomotionManager>();
            if (!locomMan) { }
            else
            {
                locomController = locomMan.CreateController(_SlingThrowable.LocomotionPropsID);
            }
            if (locomController != null)
            {
                // While this controller overrides locomotion the agent cannot crouch, run or
                // sprint, and the throwable's extra turn angle applies.
                locomController.TurnedMovement = true;
                locomController.AdditionalTurnAngle = _SlingThrowable.LocomotionAdditionalTurnAngle;
                locomController.CanCrouch = false;
                locomController.DisableRun = true;
                locomController.DisableSprint = true;
            }

            lookIKMan = CurrentGearOwner.GetComponent<LookIKManager>();
            if (!lookIKMan) { }
            else
            {
                lookIKController = lookIKMan.CreateController(_SlingThrowable.LookIKPropsID);
            }
            if (lookIKController != null)
            {
                lookIKController.targetWeight = _SlingThrowable.LookIKWeight;
            }

            // Sorts the owner's limb IK managers by bone; if two share a bone the later one wins,
            // and managers for other bones are ignored.
            foreach (LimbIKManager limbIKMan in CurrentGearOwner.GetComponents<LimbIKManager>())
            {
                if (limbIKMan._LimbBodyBone == LimbIKManager.LimbBodyBone.RightHand)
                { rightHandIKMan = limbIKMan; }
                else if (limbIKMan._LimbBodyBone == LimbIKManager.LimbBodyBone.LeftHand)
                { leftHandIKMan = limbIKMan; }
            }

            if (!rightHandIKMan) { }
            else
            {
                rightHandIKController = rightHandIKMan.CreateController(_SlingThrowable.RightHandIKPropsID);
            }
            if (!leftHandIKMan) { }
            else
            {
                leftHandIKController = leftHandIKMan.CreateController(_SlingThrowable.LeftHandIKPropsID);
            }

            if (rightHandIKController != null)
            { rightHandIKController.LimbIKEnabled = false; }
            if (leftHandIKController != null)
            { leftHandIKController.LimbIKEnabled = false; }

            weaponMan = CurrentGearOwner.GetComponent<WeaponManager>();
            if (!weaponMan) { }
            else
            {
                // Created without props; the flags block aiming, holstering, reloading and weapon
                // pull-out while the throw override is in place.
                weaponController = weaponMan.CreateController(null);
            }
            if (weaponController != null)
            {
                weaponController.canAimWeapon = false;
                weaponController.canHolster = false;
                weaponController.canReload = false;
                weaponController.canPullOutWeapon = false;
            }

            // Because this object sits at the origin of a fresh helper, the helper's local pose
            // alone sets where the throwable rests relative to the hand.
            TempLeftHandFixer = new GameObject().transform;
            var agentLeftHand = AgentAnimator.GetBoneTransform(HumanBodyBones.LeftHand);
            TempLeftHandFixer.SetParent(agentLeftHand);
            transform.SetParent(TempLeftHandFixer);
            transform.localPosition = Vector3.zero;
            transform.localRotation = Quaternion.identity;

            // Must run after the helper exists, since it writes the helper's local pose.
            ReloadSlingThrowablePosData();

            Rigidbody rb = GetComponent<Rigidbody>();
            if (!rb) { }
            else
            {
                // Toggles isKinematic around the changes, so the carried object ends up kinematic
                // with no interpolation and discrete collision detection.
                rb.isKinematic = false;
                rb.interpolation = RigidbodyInterpolation.None;
                rb.collisionDetectionMode = CollisionDetectionMode.Discrete;
                rb.isKinematic = true;
            }
        }

        protected override void LateAwake()
        {
            base.LateAwake();
            // Starts hidden; OnHandOnThrowable shows it again.
            gameObject.SetActive(false);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            // The helper lives under the hand bone rather than under this object, so it is
            // destroyed explicitly; it is null when Awake returned early.
            if (TempLeftHandFixer)
            { Destroy(TempLeftHandFixer.gameObject); }
        }
        #endregion

        public void ReloadSlingThrowablePosData()
        {
            // Looks up the entry for this throwable's PosDataID and the agent's user name; when
            // none exists, a default-constructed entry is used so the helper still gets a pose.
            UserSlingThrowablePosData = XmlSerializeDeserialize.GetSlingThrowablePositionsForSingleCharacter(XmlSerializeDeserialize.SlingThrowablePosDb, _SlingThrowable.PosDataID, AgentThrowableProps.AgentThrowableUserName);
            if (UserSlingThrowablePosData == null)
            {
                Debug.Log("User sling throwable data not found, you can create by using " + typeof(SlingThrowableHelper));
                UserSlingThrowablePosData = new XmlSerializeDeserialize.SlingThrowablePositionData();
            }

			TempLeftHandFixer.localPosition = UserSlingThrowablePosData.LeftHandPos;
			TempLeftHandFixer.localRotation = UserSlingThrowablePosData.LeftHandRot;
        }

        public override bool CanProcessCommand(GearCommandPullOutThrowable command)
        {
            return true;
        }

        public override void ProcessCommand(GearCommandPullOutThrowable command)
        {
            if (animLWeightMan)
            {
                // Each found manager switches to its throw controller at the shared throw
                // priority; missing managers are skipped.
                animLWeightMan.OverrideController(overrideID, GameManager.throwOverridePriority, animLayerController);
            }
            if (locomMan)
            {
                locomMan.OverrideController(overrideID, GameManager.throwOverridePriority, locomController);
            }
            if (weaponMan)
            {
                weaponMan.OverrideController(overrideID, GameManager.throwOverridePriority, weaponController);
            }
            if (lookIKMan)
            {
                lookIKMan.OverrideController(overrideID, GameManager.throwOverridePriority, lookIKController);
            }
            if (rightHandIKMan)
            {
                rightHandIKMan.OverrideController(overrideID, GameManager.throwOverridePriority, rightHandIKController);
            }
            if (leftHandIKMan)
            {
                leftHandIKMan.OverrideController(overrideID, GameManager.throwOverridePriority, leftHandIKController);
            }
            if (coverMan)
            {
                coverMan.OverrideController(overrideID, GameManager.throwOverridePriority, coverController);
            }
        }

        public virtual bool CanProcessCommand(GearCommandThrowSlingThrowable command)
        {
            return true;
        }

        /// <summary>
        /// Empty in this base class; it is virtual so derived drivers can act on the throw command.
        /// </summary>
        public virtual void ProcessCommand(GearCommandThrowSlingThrowable command)
        {
        }

        protected virtual void RemoveOverriders()
        {
            if(animLWeightMan)
            {
                animLWeightMan.ReleaseController(overrideID);
            }
            if (locomMan)
            {
                locomMan.ReleaseController(overrideID);
            }
            if (weaponMan)
            {
                weaponMan.ReleaseController(overrideID);
            }
            if (lookIKMan)
            {
                lookIKMan.ReleaseController(overrideID);
            }
            if (rightHandIKMan)
            {
                rightHandIKMan.ReleaseController(overrideID);
            }
            if (leftHandIKMan)
            {
                leftHandIKMan.ReleaseController(overrideID);
            }
            if (coverMan)
            {
                coverMan.ReleaseController(overrideID);
            }
        }

        public virtual void OnHandOnThrowable()
        {
            gameObject.SetActive(true);
        }

        public virtual void OnHandOffThrowable()
        {
            RemoveOverriders();
            gameObject.SetActive(false);
        }

        protected virtual SlingThrowable GetThrowReadyClone()
        {
            // The clone comes from the prefab registered for this gear ID, not from the held
            // object; null is returned if that prefab is missing or has no SlingThrowable.
            InventoryItem originalItemPrefab = ItemPrefabDictionary.GetItemFromDictionary(_SlingThrowable.GearID);
            if (!originalItemPrefab)
            { return null; }
            Component clone = Instantiate(originalItemPrefab, transform.position, transform.rotation);
            Destroy(clone.GetComponent<InventoryItemID>());
            MonoBasedInventoryGear.SetGearComponents(clone.transform, false);
            // Activates the held object itself, not the clone.
            gameObject.SetActive(true);
            SlingThrowable throwable_sling = clone.GetComponent<SlingThrowable>();
            if (!throwable_sling) { return null; }
            throwable_sling.IsThrownClone = true;
            // The clone takes the owner's faction and player from the owner's AgentHealth.
            AgentHealth throwableAgentHealth = CurrentGearOwner.GetComponent<AgentHealth>();
            if (throwableAgentHealth)
            { throwable_sling.self = throwableAgentHealth.faction; throwable_sling.player = throwableAgentHealth.Player; }

            return throwable_sling;
        }

        public virtual void OnCancelThrow()
        {
            RemoveOverriders();
        }

        public override bool CanStopUsingQuickForAnotherGearToKickIn()
        {
            return true;
        }

        public override void StopQuickOrStartStoppingUsing()
        {
        }

        /// <summary>
        /// Simulates the flight step by step, using the given transform as a scratch cursor whose
        /// pose is restored before returning. The list starts at cPos and gains one point per
        /// resolution seconds of simulated time, capped at 250 points.
        /// </summary>
        public static List<Vector3> GetThrowPath(Transform transform, Vector3 cPos, Vector3 targetPos, float throwSpeed, float vAngle, float resolution, LayerMask mask, bool useOverlap = true)
        {
            if (!transform) { return null; }

            Vector3 nrmlPos = transform.position;
            Quaternion nrmlRot = transform.rotation;

            List<Vector3> positions = new List<Vector3>();
            float targetDist = Vector3.Distance(cPos, targetPos);

            // throwSpeed plays the part of gravity in the range formula R = v²·sin(2θ)/g, so eVel
            // is the squared launch speed, Vy its forward part and Vz its upward part. Example:
            // distance 10, throwSpeed 10 and angle 45 give eVel 100, Vy = Vz ≈ 7.07 and
            // flightDuration ≈ 1.41, so resolution 0.1 yields about 15 points. A zero distance, or
            // an angle not strictly between 0 and 90 degrees, makes flightDuration zero or NaN,
            // and the list then holds only cPos.
            float eVel = targetDist / (Mathf.Sin(2 * vAngle * Mathf.Deg2Rad) / throwSpeed);
            float Vy = Mathf.Sqrt(eVel) * Mathf.Cos(vAngle * Mathf.Deg2Rad);
            float Vz = Mathf.Sqrt(eVel) * Mathf.Sin(vAngle * Mathf.Deg2Rad);

            float flightDuration = targetDist / Vy;

            // Steps run along the local axes of the transform aimed at the target, so z moves
            // toward the target and y along its local up.
            transform.rotation = Quaternion.LookRotation(targetPos - transform.position);
            float elapseTime = 0;

            positions.Add(cPos);

            while (elapseTime < flightDuration)
            {
                transform.Translate(0, (Vz - (throwSpeed * elapseTime)) * resolution, Vy * resolution);

                Vector3 calcVec = (cPos - transform.position).normalized;

                Ray raysight = new Ray(transform.position, calcVec);
                // Each step casts a ray from the new position back to the previous point. A hit
                // ends the loop without adding the point, so the path stops at the last
                // unobstructed position; with useOverlap false, no check is made.
                if (useOverlap &&
                    Physics.Raycast(raysight, Vector3.Distance(transform.position, cPos), mask))
                { elapseTime = flightDuration; }
                else
                {
                    cPos = transform.position;
                    elapseTime += resolution;
                    positions.Add(cPos);
                }

                if (positions.Count >= 250) { break; }
            }

            transform.position = nrmlPos;
            transform.rotation = nrmlRot;

            return positions;
        }

        public static IEnumerator MoveProjectileAtPath(Transform transform, List<Vector3> path, float throwSpeed, LayerMask mask)
        {
            if (path == null || path.Count == 0)
            { yield break; }

            Rigidbody rb = transform.GetComponent<Rigidbody>();

            // Advances one path segment per frame, casting each frame from the current position
            // toward the next point.
            for (int i = 0; i < path.Count - 1; i++)
            {
                bool hitFound = false;

                Vector3 direction = -transform.position + path[i + 1];
                Ray ray = new Ray(transform.position, direction);
                if (Physics.Raycast(ray, Vector3.Distance(transform.position, path[i + 1]), mask))
                { hitFound = true; }

                // While the way is clear and before the last segment, the rigidbody moves from
                // path[i] by the unnormalized direction times deltaTime and throwSpeed. With
                // deltaTime 0.02 and throwSpeed 10, that is 20% of the vector toward the next
                // point.
                if (rb && i != path.Count - 2 && !hitFound)
                { rb.MovePosition(path[i] + direction * Time.deltaTime * throwSpeed); }
                else
                {
                    // On a hit, on the last segment or without a rigidbody, SetGearComponents is
                    // called with true and the body takes velocity direction times throwSpeed;
                    // setting i past the end stops the loop. A two-point path hands off on the
                    // first frame, and a one-point path does nothing.
                    MonoBasedInventoryGear.SetGearComponents(transform, true);
                    if (rb)
                    { rb.velocity = direction * throwSpeed; }
                    i = path.Count;
                }

                yield return null;
            }
        }
    }
}
