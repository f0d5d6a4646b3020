/*
 * Puts a humanoid into and out of cover and provides the static physics queries that find cover.
 * Start looks up optional sibling managers (layer weights, locomotion, weapons, capsule collider)
 * and builds a controller for each one present. EnterCover pushes those controllers as overrides
 * under one shared key and sets the animator's Cover integer; ExitCover releases the overrides by
 * the same key and clears the integer. Update drops cover as soon as the CoverController forbids
 * it, and animator state callbacks drive the cover layer weight for edge peeking.
 * CheckCoverAroundPos, GetCrouch and CheckNextCover are static queries driven by CoverCheckProps
 * that do not touch a manager instance.
 */
using Assets.IntenseTPS.Scripts.Common;
using Assets.IntenseTPS.Scripts.Controllers.Humanoid.Gear.Weapon;
using Assets.IntenseTPS.Scripts.Controllers.Humanoid.Locomotion;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.IntenseTPS.Scripts.Controllers.Humanoid.Cover
{
    public class CoverManager : LayeredManagerBaseHaveSmbUpdater<CoverController>
    {
        [SerializeField]
        private CoverProps cvrProps;
        /// <summary>
        /// One helper transform shared by all managers. It is created on the first wall hit and
        /// reused to read the wall's orientation from its normal.
        /// </summary>
        private static Transform transform_static;
        [SerializeField]
        private float startDisableEdgeAnimOnVelocity = 0.35f;

        /// <summary>
        /// Animator layer whose weight the layer controller blends for cover poses.
        /// </summary>
        protected static readonly int CoverLayerIndex = 1;

        /// <summary>
        /// Animator integer parameter set to 1 on entering cover and to 0 on exit.
        /// </summary>
        public static readonly string cap_Cover = "Cover";
        public static readonly string cap_EdgePeek = "EdgePeek";

        protected static readonly int tag_EdgePeek = Animator.StringToHash("EdgePeek");
        protected static readonly int state_Empty = Animator.StringToHash("Empty");

        /// <summary>
        /// Key under which EnterCover registers every override, so ExitCover can release the same
        /// entries.
        /// </summary>
        public static readonly string c_OverrideKey = "Cover csmb";
        public CoverEvents CoverEvents { get; private set; }

        public bool IsCoverActive { get; private set; }
        /// <summary>
        /// Cover point and wall normal in use. The input modder rewrites them on each successful
        /// search, so out of cover they hold the latest candidate.
        /// </summary>
        public Vector3 CCoverPos { get; set; }
        public Vector3 CCoverNormal { get; set; }
        public AnimatorLayerWeightManager AnimLWeightMan { get; private set; }
        public AnimLayerController layerController { get; private set; }

        public LocomotionController LocomController { get; private set; }
        public LocomotionManager LocomMan { get; private set; }

        public WeaponManager WeaponMan { get; private set; }
        public WeaponManagerController weaponController { get; private set; }

        public CapsuleColliderManager CapColMan { get; private set; }
        public CapsuleColliderController capsuleController { get; private set; }

        public CoverProps CoverProps => cvrProps;

        public bool IsEdgePeeking { get; private set; }

        /// <summary>
        /// Creates the CoverEvents instance that other components subscribe to; it is null until
        /// this runs.
        /// </summary>
        private void Awake()
        {
            StartUp(new CoverController(), GetComponent<Animator>());
            CoverEvents = new CoverEvents();
            IHaveSmbUpdaterOnAwake();
        }

        /// <summary>
        /// Each dependency is optional: its controller is created only when the manager component
        /// is present, and EnterCover and ExitCover check the managers before using them. The cover
        /// layer starts at target weight 0, so no cover pose shows until cover is entered.
        /// </summary>
        private void Start()
        {
            AnimLWeightMan = GetComponent<AnimatorLayerWeightManager>();
            if (AnimLWeightMan)
            {
                layerController = new AnimLayerController(CoverProps.CoverAnimLayerProps);
                layerController.SetLayerTargetWeight(CoverLayerIndex, 0);
            }

            CapColMan = GetComponent<CapsuleColliderManager>();
            if (CapColMan)
            {
                capsuleController = new CapsuleColliderController(cvrProps.CapsulePropsOnCover);
            }

            LocomMan = GetComponent<LocomotionManager>();
            if (LocomMan)
            {
                // The locomotion controller is requested by the props ID from CoverProps and may
                // come back null, hence the check.
                LocomController = LocomMan.CreateController(cvrProps.LocomPropsIDOnCover);
                if (LocomController != null)
                {
                    LocomController.UseIsolatedCrouch = true;
                }
            }

            WeaponMan = GetComponent<WeaponManager>();
            if (WeaponMan)
            {
                weaponController = WeaponMan.CreateController();
            }
        }

        /// <summary>
        /// Exit is driven from here: once CanCover on controller is false, for example through
        /// CreateSelfDisablerController, the character leaves cover on the next frame.
        /// </summary>
        private void Update()
        {
            if (IsCoverActive == false)
            {
                return;
            }

            if (controller.CanCover == false)
            {
                ExitCover();
            }
        }

        #region IHaveSmbUpdater
        /// <summary>
        /// Entering the Empty state fades the cover layer out, and entering any EdgePeek-tagged
        /// state fades it in. Other states leave the target weight as it was.
        /// </summary>
        public override void OnStateEnter(AnimatorStateInfo stateInfo, int layerIndex)
        {
            if (stateInfo.shortNameHash == state_Empty)
            {
                if (layerController != null)
                    layerController.SetLayerTargetWeight(CoverLayerIndex, 0.0f);
            }
            else if (stateInfo.tagHash == tag_EdgePeek)
            {
                if (layerController != null)
                    layerController.SetLayerTargetWeight(CoverLayerIndex, 1f);
            }
        }

        /// <summary>
        /// While in an EdgePeek state and peeking, the target weight is re-evaluated every frame
        /// from LocomMan.Rb_H_Magnitude. With the default threshold 0.35, a value of 0.5 sets the
        /// weight to 0 and 0.2 sets it to 1.
        /// </summary>
        public override void OnStateUpdate(AnimatorStateInfo stateInfo, int layerIndex)
        {
            if (stateInfo.tagHash == tag_EdgePeek)
            {
                if (IsEdgePeeking && LocomMan != null && layerController != null)
                {
                    if (LocomMan.Rb_H_Magnitude > startDisableEdgeAnimOnVelocity)
                    {
                        layerController.SetLayerTargetWeight(CoverLayerIndex, 0);
                    }
                    else
                    {
                        layerController.SetLayerTargetWeight(CoverLayerIndex, 1);
                    }
                }
            }
        }
        #endregion IHaveSmbUpdater

        #region Enter Exit Cover

        /// <summary>
        /// Returns false when CanCover is false, cover is already active or the normal is zero, so
        /// a repeated call cannot stack overrides. The enter event fires before the overrides are
        /// pushed, so subscribers see the new CCoverPos and CCoverNormal while the previous
        /// controllers are still in effect. Every override uses GameManager.coverOverridePriority
        /// and a blend time of 0.
        /// </summary>
        public bool EnterCover(bool coverSideIsLeft, Vector3 _coverPos, Vector3 _coverNormal)
        {
            if (controller.CanCover == false || IsCoverActive || _coverNormal == Vector3.zero)
            {
                return false;
            }

            CCoverPos = _coverPos;
            CCoverNormal = _coverNormal;

            if (CoverEvents.OnCoverEnter != null)
            {
                CoverEvents.OnCoverEnter.Invoke(CCoverPos, CCoverNormal, coverSideIsLeft);
            }

            if (layerController != null && AnimLWeightMan)
            {
                AnimLWeightMan.OverrideController(c_OverrideKey, GameManager.coverOverridePriority, layerController, 0f);
            }

            if (LocomController != null && LocomMan)
            {
                LocomMan.OverrideController(c_OverrideKey, GameManager.coverOverridePriority, LocomController, 0f);
            }

            if (weaponController != null && WeaponMan)
            {
                WeaponMan.OverrideController(c_OverrideKey, GameManager.coverOverridePriority, weaponController, 0f);
            }

            if (capsuleController != null && CapColMan)
            {
                CapColMan.OverrideController(c_OverrideKey, GameManager.coverOverridePriority, capsuleController, 0f);
            }

            // The flag is set only after every override is in place; Update relies on it to decide
            // whether to check CanCover.
            IsCoverActive = true;
            animator.SetInteger(cap_Cover, 1);

            return true;
        }

        /// <summary>
        /// Returns false when not in cover, so a second call does nothing. The animator parameter
        /// is cleared first and IsCoverActive last. Releases go by key alone and run for every
        /// manager found in Start, even where no controller was created.
        /// </summary>
        public bool ExitCover()
        {
            if (IsCoverActive == false)
            {
                return false;
            }

            animator.SetInteger(cap_Cover, 0);

            if (CoverEvents.OnCoverExit != null)
            {
                CoverEvents.OnCoverExit.Invoke();
            }

            if (AnimLWeightMan)
            {
                AnimLWeightMan.ReleaseController(c_OverrideKey, 0f);
            }

            if (LocomMan)
            {
                LocomMan.ReleaseController(c_OverrideKey, 0f);
            }

            if (CapColMan)
            {
                CapColMan.ReleaseController(c_OverrideKey, 0f);
            }

            if (WeaponMan)
            {
                WeaponMan.ReleaseController(c_OverrideKey, 0f);
            }

            IsCoverActive = false;
            return true;
        }

        #endregion Enter Exit Cover

        #region Cover Functions Statics

        /// <summary>
        /// Searches a ring of rays around position for a wall with level enough ground in front of
        /// it whose surroundings match every overlap sphere. Rays start RayUpDistFromCheckPos above
        /// position and step 360/RayCount360 degrees about Y from checkStartDir; 10 rays go out at
        /// 0, 36, ..., 324 degrees. On success coverPosition is the ground point in front of the
        /// wall and coverNormal the levelled wall normal; on failure they are zero and
        /// Vector3.forward. With chooseClosestCover false the first passing candidate in ray order
        /// wins, otherwise the one nearest position.
        /// </summary>
        public static bool CheckCoverAroundPos(CoverCheckProps CoverCheckProps,
            Vector3 position, Vector3 checkStartDir, out Vector3 coverPosition, out Vector3 coverNormal, bool chooseClosestCover = true)
        {
            List<SphereTester> checkPosses = new List<SphereTester>();
            // With RayCount360 at 0 this float division gives infinity, but the loop then runs no
            // iterations and the method returns false.
            float gap360 = 360f / CoverCheckProps.RayCount360;
            Ray ray = new Ray();
            ray.origin = position + Vector3.up * CoverCheckProps.RayUpDistFromCheckPos;

            for (int i = 0; i < CoverCheckProps.RayCount360; i++) // 360 DEREACE RAYLER
            {
                ray.direction = Quaternion.Euler(0, gap360 * i, 0) * checkStartDir;

                if (Physics.Raycast(ray, out RaycastHit hit, CoverCheckProps.RayMaxDistance, CoverCheckProps.RayMask)) // DUVARA CARPIP MI KONTROL
                {
                    if (!transform_static)
                    {
                        transform_static = new GameObject().transform;
                        transform_static.name = "CoverManagerTester";
                        transform_static.SetParent(TemporaryObjects._Transform);
                    }

                    transform_static.position = hit.point; // duvardan
                    transform_static.forward = hit.normal; // duvardan
                    // Setting forward to the normal lets the transform report the wall's pitch.
                    // That pitch is then undone about the wall's right axis, so a leaning wall
                    // yields a horizontal normal.
                    Vector3 normalXAxisRotated = Quaternion.AngleAxis(transform_static.eulerAngles.x * -1, transform_static.TransformDirection(Vector3.right)) * hit.normal;

                    // The ground ray starts AfterHitBackDist out from the wall along the levelled
                    // normal and reaches down a fixed 1.8 units. A miss, or a slope of
                    // MaxAllowedGroundNormalAngle or more, drops the candidate.
                    if (Physics.Raycast(new Ray(hit.point + normalXAxisRotated * CoverCheckProps.AfterHitBackDist, Vector3.down),
                        out RaycastHit groundHit, 1.8f, CoverCheckProps.RayMask))
                    {
                        if (Vector3.Angle(Vector3.up, groundHit.normal) < CoverCheckProps.MaxAllowedGroundNormalAngle)
                        {
                            SphereTester tester = new SphereTester();
                            tester.groundHit = groundHit;
                            tester.normalXDirection = normalXAxisRotated;

                            // Each candidate gets its own copies of the sphere settings.
                            foreach (SphereOverlap item in CoverCheckProps.OverlapSpheres)
                            {
                                tester.overlapChecks.Add(new SphereOverlap(item));
                            }

                            checkPosses.Add(tester);
                        }
                    }
                }
            }

            coverPosition = Vector3.zero;
            coverNormal = Vector3.forward;

            for (int i = 0; i < checkPosses.Count; i++) // MOSTLY MÜSAİT OLANLARI LİSTE EKLE
            {
                int overlapPassCounter = 0;
                SphereTester tester = checkPosses[i];

                foreach (SphereOverlap item in tester.overlapChecks) // SURROUNDINGI KONTROL ET MOSTLYNİN CEVARINDA BIR SEYLER VARMI
                {
                    // Each sphere is placed from the ground point: the levelled normal is turned
                    // angleAroundWallHit degrees about Y, scaled by sphereCenterDistFromWall, then
                    // raised by height. With angle 45, distance 0.2 and height 0.5, the center
                    // sits 0.2 out along a direction 45 degrees off the normal and 0.5 up.
                    Vector3 rotatedNormal = Quaternion.Euler(0, item.angleAroundWallHit, 0) *
                        tester.normalXDirection;

                    Collider[] vs = Physics.OverlapSphere(
                        tester.groundHit.point + rotatedNormal * item.sphereCenterDistFromWall
                        + item.height * Vector3.up,
                        item.sphereCastRadius,
                        CoverCheckProps.RayMask);
                    // VS DE BIR SEYLER VARSA, VE ISTENEN SEY OLUYORSA ++
                    if ((item.shouldHit && vs.Length > 0)
                        || (item.shouldHit == false && vs.Length == 0))
                    {
                        overlapPassCounter++;
                    }
                }

                // A candidate passes only if every sphere matched. With no spheres configured, 0
                // equals 0 and every ground hit passes.
                if (overlapPassCounter != tester.overlapChecks.Count) // TUM URAYLER OK DEGILSE SİL LİSTEDEN
                {
                    // Decrementing i after the removal keeps the next candidate, which has shifted
                    // into this slot, from being skipped.
                    checkPosses.RemoveAt(i--);
                    continue;
                }
                else if (chooseClosestCover == false)
                {
                    coverNormal = tester.normalXDirection;
                    coverPosition = tester.groundHit.point;
                    return true;
                }
            }

            // Distance is measured from the unraised position to each ground point; on a tie the
            // earlier candidate is kept because the comparison is strict.
            if (checkPosses.Count > 0)
            {
                float closestCoverDist = float.PositiveInfinity;

                foreach (SphereTester item in checkPosses)
                {
                    float distance = Vector3.Distance(position, item.groundHit.point);
                    if (distance < closestCoverDist)
                    {
                        closestCoverDist = distance; // CLOSEST COVER CHOOSE
                        coverNormal = item.normalXDirection;
                        coverPosition = item.groundHit.point;
                    }
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// Measures how much of the height range above the cover point the wall blocks.
        /// CrouchRayCheckCount rays start at CrouchCheckStartHeight and step up by (CharacterHeight
        /// - CrouchCheckStartHeight) / count, each cast RayMaxDistanceHeightCheck into the wall
        /// along -CCoverNormal. The result is hits / count, in 0..1. With defaults 1.2, 1.8 and 10,
        /// the rays sit at 1.2, 1.26, ..., 1.74, and 4 hits give 0.4. Zero means nothing was hit,
        /// which callers treat as crouch cover.
        /// </summary>
        public static float GetCrouch(CoverCheckProps _coverCheckProps, Vector3 CCoverPos, Vector3 CCoverNormal)
        {
            Vector3 raystartPos = CCoverPos + Vector3.up * _coverCheckProps.CrouchCheckStartHeight;
            int crouchHitCount = 0;

            for (int i = 0; i < _coverCheckProps.CrouchRayCheckCount; i++)
            {
                if (Physics.Raycast(
                    new Ray(raystartPos + (Vector3.up * i * (_coverCheckProps.CharacterHeight - _coverCheckProps.CrouchCheckStartHeight)) /
                    _coverCheckProps.CrouchRayCheckCount,
                    -CCoverNormal), out _,
                    _coverCheckProps.RayMaxDistanceHeightCheck, _coverCheckProps.RayMask))
                {
                    crouchHitCount++;
                }
            }

            return (float)crouchHitCount / _coverCheckProps.CrouchRayCheckCount;
        }

        /// <summary>
        /// Looks for cover beside the current one. The check point is moved _nextCheckDistance
        /// along the wall, using the normal turned +90 degrees about Y for _toLeft and -90
        /// otherwise, and one ray is cast from there into the wall along -_cCoverNormal, taking the
        /// first passing candidate. The props are cloned so that setting RayCount360 to 1 leaves
        /// the shared asset unchanged, and the clone is destroyed before returning.
        /// </summary>
        public static bool CheckNextCover(Vector3 _cCoverPos, Vector3 _cCoverNormal,
            CoverCheckProps _coverCheckProps, bool _toLeft, float _nextCheckDistance, out Vector3 _nextCoverPos, out Vector3 _nextCoverNormal)
        {
            CoverCheckProps tempCCProps = _coverCheckProps.GetClone();
            tempCCProps.RayCount360 = 1;

            Vector3 nextCheckPos = _cCoverPos + Quaternion.Euler(0, (_toLeft ? 1 : -1) * 90, 0) * _cCoverNormal * _nextCheckDistance;
            bool result = CoverManager.CheckCoverAroundPos(tempCCProps, nextCheckPos, -_cCoverNormal, out _nextCoverPos, out _nextCoverNormal, false);

            Destroy(tempCCProps);
            return result;
        }
        #endregion Cover Functions Statics

        #region CSManager
        /// <summary>
        /// Each call returns a new controller with CanCover false and CanEdgePeek true.
        /// </summary>
        public override CoverController CreateController(string _message = null)
        {
            return new CoverController();
        }

        /// <summary>
        /// CanCover false means Update exits cover while this controller is the one read there.
        /// </summary>
        public override CoverController CreateSelfDisablerController()
        {
            CoverController c = CreateController();
            c.CanCover = false;
            return c;
        }
        #endregion CSManager
    }
}
