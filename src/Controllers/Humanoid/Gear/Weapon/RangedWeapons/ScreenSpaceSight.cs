/*
 * Drives the player's aiming view. It manages a screen-space crosshair whose alpha fades as weapon
 * spread grows, and a toggle between the shoulder view and aiming down a sight. EnableSight stores
 * the weapon and binds the Sight button to FpsEnable. DisableSight unbinds it, leaves aim mode if
 * it is on, and hides the crosshair. FpsEnable flips the camera's fps state and updates the
 * crosshair, FOV, stability, HUD, gear switching and sight renderers together.
 */
using Assets.IntenseTPS.Scripts.Common;
using Assets.IntenseTPS.Scripts.Controllers.GameCameras;
using Assets.IntenseTPS.Scripts.Controllers.Humanoid.Locomotion;
using Assets.IntenseTPS.Scripts.Controls;
using Assets.IntenseTPS.Scripts.UI;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.IntenseTPS.Scripts.Controllers.Humanoid.Gear.Weapon.RangedWeapons
{
    public class ScreenSpaceSight : MonoBehaviour
    {
        [SerializeField] private Image corssHairPrefab;
        [Header("******def corsshair*****")]
        public float spreadMultiplier = 25f;
        private float cSpread;
        private float fade;
        /// <summary>
        /// Set only through EnableCorssHair. While it is true, Update recomputes the crosshair
        /// alpha every frame.
        /// </summary>
        [HideInInspector] public bool corssHairNeed2Update = false;
        private GameObject RP;
        /// <summary>
        /// Hashed once, so SetFloat avoids a string lookup on each call.
        /// </summary>
        protected static readonly int stability = Animator.StringToHash("Stability");
        private InGameHud inGameHud;
        private LocomotionManager locomotionManager;
        private GearSwtich gearSwtich;
        private Animator animator;
        private PlayerWeaponManager weaponManager;
        private CameraManager cameraManager;
        private RangedWeapon rWeapon;
        private UserInput UserInput;
        public AudioClip zoomSound;
        private RectTransform screenSpaceCanvas;
        /// <summary>
        /// True while aiming through FpsEnable. Update handles lens zoom only in this state.
        /// </summary>
        public bool inSight;

        private InGameHud InGameHud => inGameHud;

        public void Awake()
        {
            locomotionManager = GetComponent<LocomotionManager>();
            animator = GetComponent<Animator>();
            gearSwtich = GetComponent<GearSwtich>();
            cameraManager = GetComponent<CameraManager>();
            weaponManager = GetComponent<PlayerWeaponManager>();
            var pS = PlayerSlot.Instance;
            inGameHud = pS.hud;
            inSight = false;
            // The crosshair is parented to the canvas RectTransform found above the tip generator,
            // outside this object's hierarchy, so OnDestroy removes it explicitly.
            screenSpaceCanvas = pS.tipGenerator.GetComponentInParent<RectTransform>();
            UserInput = gameObject.GetComponent<UserInput>();
            //corsshair
            RP = Instantiate(corssHairPrefab.gameObject, screenSpaceCanvas.transform);
            corssHairNeed2Update = false;
            RP.SetActive(false);
        }

        public void OnDestroy()
        {
            Destroy(RP);
        }

        public void EnableSight(RangedWeapon _rWeapon, bool _fps = false)
        {
            if (!_rWeapon)
                return;
            rWeapon = _rWeapon;
            // The camera follows the weapon's fpsTransform in aim mode. FpsEnable does nothing
            // while this is unset.
            PlayerSlot.Instance.tpsCamera.FpsFollowTransform = _rWeapon.fpsTransform;
            UserInput.ListenButton(DefinedControls.Sight, FpsEnable, ButtonListenType.Down, -1);
            if (_fps)
            {
                FpsEnable();
            }
            else
            {
                EnableCorssHair();
            }
        }
        public void DisableSight(bool _dead = false)
        {
            ///reset
            UserInput.CancelListenButton(DefinedControls.Sight, FpsEnable, ButtonListenType.Down, -1);
            // FpsEnable toggles, so calling it only while fps is on switches aim mode off. It
            // reads rWeapon, so this call must come before rWeapon is cleared.
            if (PlayerSlot.Instance.tpsCamera.fps)
                FpsEnable();
            rWeapon = null;
            EnableCorssHair(false);
            if (_dead) inGameHud.gameObject.SetActive(false);
        }

        public void Update()
        {
            if (corssHairNeed2Update)
            {
                if (RP == null)
                    return;
                // With the default multiplier of 25, a spread of 0.02 gives cSpread 0.5 and alpha
                // 0.5. At a spread of 0.04 alpha reaches 0, and with no weapon alpha stays 1.
                var _spread = rWeapon ? rWeapon.SpreadSimple : 0f;
                cSpread = _spread * spreadMultiplier;
                fade = 1f - cSpread;
                var RPImage = RP.GetComponent<Image>();
                RPImage.color = new Color(RPImage.color.r, RPImage.color.g,
                    RPImage.color.b, fade);
            }
            if (inSight && rWeapon && rWeapon.curSight)
            {
                // Scrolling down steps to the previous lens, and scrolling up steps to the next.
                if (Input.GetAxis("Mouse ScrollWheel") < 0f)
                {
                    ZoomPower(false);
                }
                if (Input.GetAxis("Mouse ScrollWheel") > 0f)
                {
                    ZoomPower(true);
                }
            }
        }

        public void EnableCorssHair(bool _enable = true)
        {
            if (!RP)
                return;
            if(!_enable)
            {
                RP.SetActive(false);
                corssHairNeed2Update = false;
            }
            else
            {
                corssHairNeed2Update = true;
                RP.SetActive(true);
            }
        }

        public void ZoomPower(bool next)
        {
            // lenId indexes lenRenderers. With 3 lenses, lenId 2 and next true changes nothing,
            // while lenId 1 and next true activates and stores lens 2. Zero or one lens allows no
            // steps.
            int curNum = rWeapon.curSight.lenId;
            int Max = rWeapon.curSight.lenRenderers.Length;
            if (Max == 0 || Max == 1)
                return;
            if (curNum == Max - 1 & next)
                return;
            if (curNum == 0 && !next)
                return;
            if (!next) curNum--;
            else curNum++;
            rWeapon.curSight.LenActive(curNum,true);
            rWeapon.curSight.lenId = curNum;
            GameManager.WeaponSound(5);
        }

        public void FpsEnable()
        {
            if (!PlayerSlot.Instance.tpsCamera.FpsFollowTransform)
                return;
            bool fps;
            // Toggles against the camera's current state, so the same call both enters and leaves
            // aim mode.
            bool _enable = !PlayerSlot.Instance.tpsCamera.fps;
            fps = _enable;
            if (_enable)
            {
                EnableCorssHair(false);
                rWeapon.disableMoveSpread = true;
                if (rWeapon.curSight)
                {
                    rWeapon.curSight.SightRender(true);
                    // Only telescopic sights change zoomIn and the FOV. A plain sight leaves both
                    // alone, and aiming without any sight uses the separate FOV values below.
                    if (rWeapon.curSight.isTele)
                    {
                        GameManager.zoomIn = true;
                        cameraManager.thirdPersonCam.ChangeFov(22f, true);
                    }
                }
                else
                {
                    cameraManager.thirdPersonCam.ChangeFov(46f, true);
                }
                // Stability is set to 0.06 while aiming and back to 1 on leaving.
                animator.SetFloat(stability, 0.06f);
            }
            else
            {
                EnableCorssHair(true);
                rWeapon.disableMoveSpread = false;
                if (rWeapon.curSight)
                {
                    rWeapon.curSight.SightRender(false);
                    if (rWeapon.curSight.isTele)
                    {
                        GameManager.zoomIn = false;
                        cameraManager.thirdPersonCam.ChangeFov(0f, false);
                    }
                }
                else
                {
                    cameraManager.thirdPersonCam.ChangeFov(37f, false);
                }
                animator.SetFloat(stability, 1f);
            }
            // In both directions, the HUD is hidden and gearSwtich.tempClose is set only while
            // aiming, and the camera and CharacterManager switch fps mode to match.
            inSight = fps;
            gearSwtich.tempClose = fps;
            inGameHud.gameObject.SetActive(!fps);
            PlayerSlot.Instance.tpsCamera.FpsCam(fps);
            GetComponent<CharacterManager>().Fps(fps);
        }
    }
}
