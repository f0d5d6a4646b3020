/*
 * Toggles a night vision effect on the player camera with the night vision button. The first press
 * enables the camera's DeferredNightVisionEffect and sets the animator's nvgOn flag, and the next
 * press turns both off. Setup runs one second after Awake: it finds the player's weapon manager
 * and input, registers itself with the manager and subscribes to the button. After each toggle,
 * further presses are ignored for about half a second of unscaled time.
 */
using Assets.IntenseTPS.Scripts.Common;
using Assets.IntenseTPS.Scripts.Controllers.Humanoid.Gear.Weapon;
using Assets.IntenseTPS.Scripts.Controls;
using UnityEngine;

namespace Assets.IntenseTPS.Scripts.Controllers.Humanoid.Gear {
    /// <summary>
    /// If you want to use another night vision script,
    /// you must remove this script and put your own scripts to the NVG object.
    /// </summary>
    public class NVG : MonoBehaviour {
        protected static readonly int nvgOn = Animator.StringToHash("nvgOn");
        Animator animator;
        public Renderer _renderer;
        public DeferredNightVisionEffect effect;
        public Transform player;
        PlayerWeaponManager weaponManager;
        float normalPos;
        bool actived;

        bool needUp;

        public AudioClip sound;
        float fade;
        UserInput input;
        void Awake() {
            // Activ runs one second later, so animator, input and weaponManager stay unset until
            // then.
            Invoke("Activ", 1);
            _renderer = GetComponent<Renderer>();
        }
        private void Activ() {
            animator = GetComponent<Animator>();
            weaponManager = player.GetComponent<PlayerWeaponManager>();
            weaponManager.NVG = this;
            normalPos = transform.localEulerAngles.x;
            input = player.GetComponent<UserInput>();
            input.ListenButton(DefinedControls.NightVision, Active, ButtonListenType.Down);
        }
        void Update() {
            if (needUp) {
                // Unscaled time keeps the lockout running while the game is paused or slowed, e.g.
                // with timeScale 0 the half second still passes.
                fade += Time.unscaledDeltaTime;
                if (fade > .5f) {
                    needUp = false;
                    fade = 0;
                }
            }
        }
        public void Disable() {
            // Toggling off through Active clears the effect and the animator flag before the
            // button listener is removed.
            if (actived) {
                Active();
            }
            input.CancelListenButton(DefinedControls.NightVision, Active, ButtonListenType.Down);
        }
        private void Active() {
            if (needUp || !gameObject.activeInHierarchy) { return; }
            // The effect is fetched from the current camera on each toggle rather than kept from
            // setup.
            effect = PlayerSlot.Instance.tpsCamera.Cam.GetComponent<DeferredNightVisionEffect>();
            MainUI.UiSound(sound);
            if (actived) {
                actived = false;
                if(animator)
                animator.SetBool(nvgOn, false);
                effect.enabled = false;
            }
            else {
                actived = true;
                if (animator)
                animator.SetBool(nvgOn, true);
                effect.enabled = true;
            }
            fade = 0;
            needUp = true;
        }

        public void OnDestroy() {
            effect = PlayerSlot.Instance.tpsCamera.Cam.GetComponent<DeferredNightVisionEffect>();
            effect.enabled = false;
        }
    }
}
