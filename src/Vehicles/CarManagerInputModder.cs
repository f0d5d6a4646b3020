/*
 * Drives a car from player input and links it to the HUD, pause menu, third-person camera and
 * level game-over. Ints fetches the UserInput and CarManager components and registers pause, use
 * and light button handlers. It also hooks health changes and menu activation, then starts WaitCam
 * to install the car camera. FixedUpdate sends scaled steering and throttle to CarManager each
 * physics step, or zero while a menu is open, and slowly regenerates health. OnAgentDead ends the
 * level, detaches handlers and disables the component.
 */
namespace Assets.IntenseTPS.Scripts.Vehicles
{
    using Assets.IntenseTPS.Scripts.Controllers.GameCameras;
    using Assets.IntenseTPS.Scripts.Controllers.GameCameras.Cameras;
    using Assets.IntenseTPS.Scripts.Level;
    using Assets.IntenseTPS.Scripts.Common;
    using Assets.IntenseTPS.Scripts.Controls;
    using System.Collections;
    using System.Collections.Generic;
    using UnityEngine;

    public class CarManagerInputModder : MonoBehaviour
    {
        #region Cameras
        protected CameraManager camMan { get; private set; }
        protected CamSystemController curCamController { get; private set; }
        [Header("****cam****")]
        public string Defcam;
        protected ThirdPersonCamProps idleCamP;
        #endregion

        /// <summary>
        /// Key under which WaitCam registers its camera override with the CameraManager.
        /// </summary>
        private static readonly string _overrideID = "CarMenuHudManager";

        [Header("***sound***")]
        public AudioSource outCarSound;
        [Header("****offCar****")]
        public float offCarCheckDistance = 1f;
        public LayerMask offCarNearRayMask;

        /// <summary>
        /// Candidate exit spots tried in list order by CheckOffCar; each point's forward axis sets
        /// the direction of its clearance rays.
        /// </summary>
        public List<Transform> offCarPoint;

        public GameObject vehicleEntance;
        
        [Header("down in Car ending")]
        public PlotEnding ending;
        public AgentHealth health;

        public float horizontalSensibility= 1f;

        public float verticalSensibility = 1f;

        /// <summary>
        /// Health added per second, not a duration: at 1 with health 40 of 100, two seconds of
        /// physics steps raise it to 42.
        /// </summary>
        public float healRecoverTime = 1f;



        private UserInput userInput;

        private CarManager carManager;

        /// <summary>
        /// False while a player menu is active; FixedUpdate then feeds zero input, and GetOffCar
        /// can refuse.
        /// </summary>
        private bool moveAble = true;

		public void Ints(Faction _f, PlotEnding _ending)
		{

			// Fetched once here; FixedUpdate and the button handlers use these references.
			userInput = GetComponent<UserInput> ();

			carManager = GetComponent<CarManager> ();

            ending = _ending;

			if (userInput ) {
				userInput.ListenButton (DefinedControls.Pause, OpenClosePauseMenu, ButtonListenType.Down);
				userInput.ListenButton (DefinedControls.Use, GetOffCar, ButtonListenType.Down);
				userInput.ListenButton (DefinedControls.Light, LightTrriger, ButtonListenType.Down);
			}

			if (health ) {
				
				health.Player = true;

				health.onHealthChanged += OnHealthChanged;
				health.faction = _f;
                // Pushes the starting values so the HUD shows car health before any change event
                // fires.
                PlayerSlot.Instance.hud.SetCarHealth(Mathf.RoundToInt(health.health), Mathf.RoundToInt(health.maxHealth));

            }

            camMan = GetComponent<CameraManager>();
            // Lets menu activation toggle moveAble; OnDestroy removes this subscription.
            PlayerSlot.Instance.playerMenuEnabler.OnPlayerMenuActivateAction += OnPlayerMenuActivateAction;
            StartCoroutine(WaitCam());
		}

        private void FixedUpdate()
        {
            if(moveAble)
            {
                var horizInput = userInput.Horizontal * horizontalSensibility;
                var forwardInput = userInput.Vertical * verticalSensibility;
                // Forward input goes to both of the last two Move arguments: Vertical 0.5 with
                // sensibility 2 sends 1 to each.
                carManager.Move(horizInput, forwardInput, forwardInput);
            } else
            {
                carManager.Move(0, 0, 0);
            }

            // Regenerates only while above zero and below max, so a destroyed car stays at zero
            // and a full one is left unchanged.
            if (health.health < health.maxHealth && health.health > 0)
            {
                health.health += healRecoverTime * Time.deltaTime;
                // Values are rounded for display, so 41.6 of 100 shows as 42.
                PlayerSlot.Instance.hud.SetCarHealth(Mathf.RoundToInt(health.health), Mathf.RoundToInt(health.maxHealth));
            }
        }
        

		private void LightTrriger()
        {
			carManager.Light ();
		}

		private void GetOffCar()
        {
            // Blocked only when binding is set and a menu has stopped movement; either condition
            // alone lets the exit attempt continue.
            if (PlayerSlot.binding && !moveAble)
				return;

			Transform pos = CheckOffCar ();
            
			// Exit needs a clear point and CurrentSpeed under 10; otherwise MainUI's
			// DefaultSound(2) plays and the player stays in.
			if (pos != null && carManager.CurrentSpeed < 10) 
            {
                // The Use listener is removed before handing the player to PlayerSlot.OffCar, so a
                // repeated press no longer reaches this handler.
                userInput.CancelListenButton(DefinedControls.Use, GetOffCar, ButtonListenType.Down);
				if (outCarSound != null)
					Instantiate (outCarSound, transform.position, new Quaternion ());

                PlayerSlot.Instance.OffCar (pos.position, this.transform, vehicleEntance);
			} else {
                GenSingleton<MainUI>.Instance.DefaultSound(2);
			}

		}

		private void OpenClosePauseMenu() {
			if (PlayerSlot.Instance.playerMenuEnabler.CanPause() && PlayerSlot.Instance.playerMenuEnabler.PauseGame(true))
			{
				// The rigidbody velocity is zeroed only when pausing succeeds.
				GetComponent<Rigidbody>().velocity = new Vector3(0, 0, 0);
			}
		}

        private void OnPlayerMenuActivateAction(bool _isActivated, bool _forLocomMan = true)
        {
            // The second parameter is ignored; only the activation state matters.
            moveAble = !_isActivated;
        }

		private void OnDestroy() {

			if (userInput ) {
				userInput.CancelListenButton (DefinedControls.Pause, OpenClosePauseMenu, ButtonListenType.Down);
				userInput.CancelListenButton (DefinedControls.Light, LightTrriger, ButtonListenType.Down);
			}

			if (PlayerSlot.Instance) {
				PlayerSlot.Instance.playerMenuEnabler.OnPlayerMenuActivateAction -= OnPlayerMenuActivateAction;
			}

		}

		public void ChangeSpeed(float _speed, float _maxsp) {
            PlayerSlot.Instance.hud.SetSpeed(_speed, _maxsp);
		}

		public void ChangeGear(int _alt) {
            PlayerSlot.Instance.hud.SetAlt(_alt);
		}

        /// <summary>
        /// Returns the first offCarPoint with no offCarNearRayMask hit, or null when every point is
        /// blocked or the list is empty. The first ray covers offCarCheckDistance ahead of the
        /// point, and the second covers the same length behind it, ending at the point. A 1 m
        /// setting therefore checks a 2 m span along the point's forward axis.
        /// </summary>
        private Transform CheckOffCar()
        {
			Transform current = null;

			foreach (var offCheck in offCarPoint) {

				if (Physics.Raycast (offCheck.position, offCheck.forward, offCarCheckDistance, offCarNearRayMask) || 
				    Physics.Raycast (offCheck.position- offCheck.forward*offCarCheckDistance, offCheck.forward, offCarCheckDistance, offCarNearRayMask))
					continue;
				
				current = offCheck;
				break;
			}

			return current;
        }

        public IEnumerator WaitCam()
        {
            // Real-time wait, so the half second still elapses when Time.timeScale is zero.
            yield return new WaitForSecondsRealtime(0.5f);

            if ( camMan != null ) {
                curCamController = camMan.CreateController(CameraMode.THIRDPERSON, Defcam);
                if (curCamController != null && curCamController.ThirdPersonController != null)
                {
                    idleCamP = curCamController.ThirdPersonController.Cam_Props;
                    camMan.OverrideController(_overrideID, GameManager.carOverridePriority, curCamController);

                    curCamController.ThirdPersonController.Cam_Props = idleCamP;
                }
            }
        }

        protected virtual void OnHealthChanged(float health, float maxHealth)
        {

            PlayerSlot.Instance.hud.SetCarHealth(Mathf.RoundToInt(health), Mathf.RoundToInt( maxHealth));

            if (health <= 0.0f) {
                OnAgentDead();
            }

        }
        protected virtual void OnAgentDead()
        {
            if (GenSingleton<MainUI>.Instance.levelManager ) {
                // A configured ending takes precedence; without one, the level ends with MainUI's
                // hunmanDown ending.
                if (ending )
                    GenSingleton<MainUI>.Instance.levelManager.GameOver(ending, false);
                else
                    GenSingleton<MainUI>.Instance.levelManager.GameOver(GenSingleton<MainUI>.Instance.hunmanDown, false);
            }

            health.onHealthChanged -= OnHealthChanged;

            if (userInput)
            {
                userInput.CancelListenButton(DefinedControls.Use, GetOffCar, ButtonListenType.Down);
                userInput.CancelListenButton(DefinedControls.Pause, OpenClosePauseMenu, ButtonListenType.Down);
                userInput.CancelListenButton(DefinedControls.Light, LightTrriger, ButtonListenType.Down);
            }

            // A disabled component no longer gets FixedUpdate, which stops movement and health
            // regeneration.
            enabled = false;
        }
    }
}
