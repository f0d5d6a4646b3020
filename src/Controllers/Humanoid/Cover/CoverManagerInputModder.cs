/*
 * Turns player state into cover decisions for CoverManager each frame. Update first runs a
 * throttled cover search around the player, only while a ranged weapon is held, and stores the
 * result as the manager's cover point and normal. Out of cover it enters the found cover
 * automatically; in cover it exits when no cover is found or when running. While in cover it
 * classifies the pose as crouched or standing with GetCrouch and tracks, with hysteresis, whether
 * the camera's angle to the wall lies in a configured band. From that and the current aim type,
 * reported by WeaponManager events, it sets the weapon controller's aim permissions and the
 * locomotion controller's crouch and turn overrides.
 */
using Assets.IntenseTPS.Scripts.Common;
using Assets.IntenseTPS.Scripts.Controllers.GameCameras;
using Assets.IntenseTPS.Scripts.Controllers.GameCameras.Cameras;
using Assets.IntenseTPS.Scripts.Controllers.Humanoid.Gear.Weapon;
using Assets.IntenseTPS.Scripts.Controllers.Humanoid.Gear.Weapon.RangedWeapons;
using Assets.IntenseTPS.Scripts.Controllers.Humanoid.Locomotion;
using UnityEngine;

namespace Assets.IntenseTPS.Scripts.Controllers.Humanoid.Cover
{
    public class CoverManagerInputModder : LayeredManagerBaseHaveSmbUpdaterModder<CoverManager, CoverController>
    {
        [Header("Cover Check")]
        [SerializeField]
        private CoverCheckProps coverCheckProps;

        /// <summary>
        /// Which side the third-person camera is switched to; false when there is no camera.
        /// </summary>
        private bool CamSideLeft
        {
            get
            {
                if (!tpCam)
                    return false;
                return tpCam.SideSwitched;
            }
        }

        [HideInInspector]
        private ThirdPersonCamera tpCam;
        private Transform moveReference;
        private Transform turnToTarget;

        /// <summary>
        /// Time of the last cover search, used to space searches by NearCoverCheckInterval.
        /// </summary>
        private float _lastNearCoverCheckTime;
        public bool autoInCover = true;

        /// <summary>
        /// Result of the latest search; it keeps its value between searches.
        /// </summary>
        private bool haveCover;
        private bool haveNextCover;

        [SerializeField]
        private InputCoverModderProps coverModderProps;

        /// <summary>
        /// Whether the camera angle is inside the configured band. It persists between frames so
        /// the band has separate enter and exit edges, and it is reset on every cover entry.
        /// </summary>
        private bool _inbounds;

        private WeaponManager _weaponMan;

        public bool inRun;
        /// <summary>
        /// Kept in step with the weapon manager's aim and unaim events.
        /// </summary>
        private AimType curAimType = AimType.NOT_AIMING;

        private LocomotionController LocomController => Manager.LocomController;
        private WeaponManagerController WeaponController => Manager.weaponController;

        /// <summary>
        /// Signed angle in degrees, -180..180, between the cover normal and the flat direction from
        /// the cover point to moveReference. The sign follows the Y of their cross product, so one
        /// side of the normal is positive and the other negative. Returns 0 without a move
        /// reference.
        /// </summary>
        private float CoverCamAngle
        {
            get
            {
                if (moveReference)
                {
                    Vector3 camPosAtCoverY = new Vector3(moveReference.position.x, Manager.CCoverPos.y, moveReference.position.z);
                    Vector3 coverToCam = (camPosAtCoverY - Manager.CCoverPos).normalized;
                    float sign = Vector3.Cross(Manager.CCoverNormal, coverToCam).y >= 0 ? 1 : -1;
                    float angle = Vector3.Angle(Manager.CCoverNormal, coverToCam) * sign;

                    return angle;
                }
                return 0;
            }
        }

        #region Unity
        /// <summary>
        /// Subscribes to the manager's enter event and builds turnToTarget. A template object is
        /// cloned as a child of the third-person camera, 5000 units ahead along its forward, so it
        /// follows the camera as a far look point; the template is then destroyed.
        /// </summary>
        private void Awake()
        {
            StartUp(GetComponent<CoverManager>());
            _weaponMan = GetComponent<WeaponManager>();

            moveReference = PlayerSlot.Instance.moveRefer;
            Manager.CoverEvents.OnCoverEnter += OnCoverEnter;

            GameObject baseTarget = new GameObject();
            baseTarget.name = "turnToTarget ";

            CameraManager cm = GetComponent<CameraManager>();
            turnToTarget = Instantiate(
                    baseTarget,
                    cm.ThirdPersonCam.transform.TransformPoint(Vector3.forward * 5000),
                    cm.ThirdPersonCam.transform.rotation,
                    cm.ThirdPersonCam.transform).transform;
            Destroy(baseTarget);
            tpCam = PlayerSlot.Instance.tpsCamera;
        }

        private void Start()
        {
            if (_weaponMan)
            {
                _weaponMan.WeaponEvents.OnRangedWeaponAim += OnRangedWeaponAim;
                _weaponMan.WeaponEvents.OnRangedWeaponUnAim += OnRangedWeaponUnAim;
            }
        }

        private void Update()
        {
            CheckCoversAround();

            if (Manager.IsCoverActive) // IS IN COVER
            {
                // Running or losing the cover target ends cover; the rest of this branch still
                // runs for this frame.
                if (!haveCover || inRun) // IF NO COVER EXIT
                {
                    PlayerExitCover();
                }

                // Crouching means no crouch-ladder ray hit the wall.
                bool crouching = CoverManager.GetCrouch(coverCheckProps, Manager.CCoverPos, Manager.CCoverNormal) <= 0;
                float coverCamAngle = CoverCamAngle;

                if (crouching == false) // not crouching
                {
                    // The standing band is mirrored by camera side: on the right it is entered
                    // between StartOverriddenTurnAtAngle.x and .y, on the left between -.y and
                    // -.x. It is left only past edges shifted by ExitOverriddenTurnToTolerance.
                    // With (30, 120) and tolerance (-10, 10) on the right, the band is entered
                    // above 30 and below 120 and left below 20 or above 130.
                    if (_inbounds == false
                        && ((CamSideLeft == false && coverCamAngle > coverModderProps.StartOverriddenTurnAtAngle.x && //RIGHT
                             coverCamAngle < coverModderProps.StartOverriddenTurnAtAngle.y)
                            || (CamSideLeft && coverCamAngle > -coverModderProps.StartOverriddenTurnAtAngle.y && //LEFT
                            coverCamAngle < -coverModderProps.StartOverriddenTurnAtAngle.x)))
                    {
                        _inbounds = true;
                    }
                    else if (CamSideLeft == false && (coverCamAngle < coverModderProps.StartOverriddenTurnAtAngle.x +
                            coverModderProps.ExitOverriddenTurnToTolerance.x || // FOR RIGHT cover
                            coverCamAngle > coverModderProps.StartOverriddenTurnAtAngle.y + // RIGHT
                            coverModderProps.ExitOverriddenTurnToTolerance.y) ||
                        CamSideLeft && (coverCamAngle < -coverModderProps.StartOverriddenTurnAtAngle.y - //LEFT
                            coverModderProps.ExitOverriddenTurnToTolerance.y
                        || coverCamAngle > -coverModderProps.StartOverriddenTurnAtAngle.x - // F0R LEFT cover
                            coverModderProps.ExitOverriddenTurnToTolerance.x))
                    {
                        _inbounds = false;
                    }
                }
                else // crouching
                {
                    // The crouched band uses CrouchBlindAimUpAngles on both camera sides, with
                    // CrouchBlindAimUpExitTolerance shifting the exit edges the same way.
                    if (_inbounds == false && coverCamAngle > coverModderProps.CrouchBlindAimUpAngles.x
                        && coverCamAngle < coverModderProps.CrouchBlindAimUpAngles.y)
                    {
                        _inbounds = true;
                    }
                    else if (coverCamAngle < coverModderProps.CrouchBlindAimUpAngles.x +
                            coverModderProps.CrouchBlindAimUpExitTolerance.x ||
                        coverCamAngle > coverModderProps.CrouchBlindAimUpAngles.y +
                            coverModderProps.CrouchBlindAimUpExitTolerance.y)
                    {
                        _inbounds = false;
                    }
                }

                bool turnToCover = true;
                bool goUpSmooth = false;

                // Without aiming, the character turns to the cover only when standing in the band.
                // Blockers are reset first. In the band, hip fire is blocked and blind aim up is
                // allowed only when crouched; outside it, hip fire and sight aim are allowed.
                if (curAimType == AimType.NOT_AIMING)
                {
                    turnToCover = crouching == false ? _inbounds : false;

                    WeaponController.ResetBlockers();

                    if (_inbounds)
                    {
                        WeaponController.CanBlindAimUp = crouching;
                        WeaponController.CanHipFireAim = false;
                    }
                    else
                    {
                        WeaponController.CanBlindAimUp = false;
                        WeaponController.CanHipFireAim = true;
                        WeaponController.CanSightAim = true;
                    }
                }
                else if (curAimType == AimType.SIGHT)
                {
                    // Sight aiming forces the standing pose and disables the turn.
                    crouching = false;
                    turnToCover = false;
                }
                else if (curAimType == AimType.HIPFIRE)
                {
                    turnToCover = false;
                    // In the band, hip-fire permission is withdrawn while hip aiming.
                    if (_inbounds)
                    {
                        WeaponController.CanHipFireAim = false;
                    }
                }
                else if (curAimType == AimType.BLINDUP)
                {
                    turnToCover = false;
                    // Blind aim up is withdrawn once the camera leaves the band or the wall no
                    // longer reads as crouch cover.
                    if (_inbounds == false || crouching == false)
                    {
                        WeaponController.CanBlindAimUp = false;
                    }
                }

                LocomController.OverrideTurnToDir = turnToCover;
                LocomController.IsCrouching = crouching;
                // goUpSmooth is not changed above, so this clears OnlySmoothIdleTurn every frame
                // in cover.
                LocomController.OnlySmoothIdleTurn = goUpSmooth;

                // The turn direction is the cover normal rotated about Y: +(90 +
                // OverridenLeftTurnToPlusAngle) with the camera on the left, -(90 +
                // OverridenRightTurnToPlusAngle) on the right. A right extra of 10 gives -100
                // degrees, along the wall and slightly into it.
                if (turnToCover)
                {
                    float turnSign = CamSideLeft ? 1 : -1;
                    float additionangle;
                    if (CamSideLeft)
                    {
                        additionangle = coverModderProps.OverridenLeftTurnToPlusAngle;
                    }
                    else
                    {
                        additionangle = coverModderProps.OverridenRightTurnToPlusAngle;
                    }
                    LocomController.OverriddenTurnToDir = Quaternion.Euler(0, turnSign * (90 + additionangle), 0)
                        * Manager.CCoverNormal;
                }
            }
            else // Is Not In Cover But Have Cover
            {
                // Automatic entry needs a found cover, autoInCover on and no running.
                if (haveCover && autoInCover && inRun == false)
                {
                    PlayerEnterNearCover();
                }
            }
        }

        /// <summary>
        /// turnToTarget is parented to the camera, so it is removed explicitly here.
        /// </summary>
        private void OnDestroy()
        {
            Destroy(turnToTarget.gameObject);
            turnToTarget = null;
        }
        #endregion Unity

        private void OnRangedWeaponAim(AimType _aimType)
        {
            curAimType = _aimType;
        }

        private void OnRangedWeaponUnAim()
        {
            curAimType = AimType.NOT_AIMING;
        }

        #region Cover Find Check

        /// <summary>
        /// Searches only after NearCoverCheckInterval has passed and while a gear is active. A
        /// non-ranged gear clears haveCover without stamping the time, so the check repeats next
        /// frame. The search starts facing the flat direction from the player toward the previous
        /// cover point. A hit replaces CCoverPos and CCoverNormal and then looks for a next cover
        /// on the camera's side at NextCoverCheckDist.
        /// </summary>
        private void CheckCoversAround()
        {
            if (Time.time - _lastNearCoverCheckTime > coverModderProps.NearCoverCheckInterval)
                if (_weaponMan && _weaponMan.CurrentActiveGear)
                {
                    if (_weaponMan.CurrentActiveGear.GetComponent<RangedWeapon>() == null)
                    {
                        haveCover = false;
                        return;
                    }
                    _lastNearCoverCheckTime = Time.time;

                    haveCover = CoverManager.CheckCoverAroundPos(coverCheckProps, transform.position,
                        (-transform.position + new Vector3(Manager.CCoverPos.x, transform.position.y, Manager.CCoverPos.z)).normalized,
                        out Vector3 coverPosition, out Vector3 coverNormal);

                    if (haveCover)
                    {
                        Manager.CCoverPos = coverPosition;
                        Manager.CCoverNormal = coverNormal;

                        haveNextCover = CoverManager.CheckNextCover(Manager.CCoverPos, Manager.CCoverNormal, coverCheckProps,
                             CamSideLeft, coverModderProps.NextCoverCheckDist, out Vector3 poses, out Vector3 norms);
                    }
                }
        }

        /// <summary>
        /// The cover side comes from the sign of the dot product of the flat player-to-cover
        /// direction with the player's right: negative means the cover lies to the left. A dot of
        /// exactly 0 counts as right, since Mathf.Sign(0) is 1. Crouch is set when no crouch ray
        /// hits, and turned movement is switched on.
        /// </summary>
        private void PlayerEnterNearCover()
        {
            if (haveCover)
            {
                Vector3 inputRLDirNoY = (-new Vector3(transform.position.x, Manager.CCoverPos.y, transform.position.z) + Manager.CCoverPos).normalized;
                float angle = Vector3.Dot(inputRLDirNoY, transform.right) * Vector3.Angle(inputRLDirNoY, transform.right);

                Manager.EnterCover(Mathf.Sign(angle) < 0, Manager.CCoverPos, Manager.CCoverNormal);

                if (CoverManager.GetCrouch(coverCheckProps, Manager.CCoverPos, Manager.CCoverNormal) == 0)
                {
                    LocomController.IsCrouching = true;
                }
                else
                {
                    LocomController.IsCrouching = false;
                }

                LocomController.TurnedMovement = true;
            }
        }

        private void PlayerExitCover()
        {
            Manager.ExitCover();
        }
        #endregion Cover Find Check

        /// <summary>
        /// Raised from EnterCover before the overrides are pushed. It points the locomotion turn
        /// target at the camera's far point and resets the band, so the band must be entered again
        /// in the new cover.
        /// </summary>
        private void OnCoverEnter(Vector3 coverPos, Vector3 coverNormal, bool coverSideIsLeft)
        {
            if (LocomController != null)
            {
                LocomController.TurnedMovement = true;
                LocomController.TurnToTransform = turnToTarget;

                _inbounds = false;
            }
        }
    }
}
