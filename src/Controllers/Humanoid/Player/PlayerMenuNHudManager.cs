/*
 * Connects the player character to the in-game HUD and the player menu. Awake wires the component
 * into PlayerSlot's HUD and menu and registers the "god" console command. Start creates a look-IK
 * controller and a third-person camera controller from configured props IDs. When the menu
 * activates, other managers are disabled through PlayerDisabler, and look IK and the camera are
 * overridden with those controllers under one shared override ID. Deactivation releases all of
 * these, and LateUpdate keeps the menu in front of the camera and the health display current.
 */
using Assets.IntenseTPS.Scripts.Common;
using Assets.IntenseTPS.Scripts.Controllers.GameCameras;
using Assets.IntenseTPS.Scripts.Controllers.Humanoid.Gear.Weapon;
using Assets.IntenseTPS.Scripts.Controllers.Humanoid.LookIK;
using Assets.IntenseTPS.Scripts.Controls;
using Assets.IntenseTPS.Scripts.UI;
using Assets.IntenseTPS.Scripts.Inventory.PlayerMenu;
using Assets.IntenseTPS.Scripts.Inventory.PlayerMenu.ItemMenuTab;
using IngameDebugConsole;
using UnityEngine;
using Vector3 = UnityEngine.Vector3;

namespace Assets.IntenseTPS.Scripts.Controllers.Humanoid.Player
{
	public class PlayerMenuNHudManager : LayeredManagerBase<PlayerMenuManagerController>
    {

		#region Serialize Fields

		[SerializeField] string lookIKPropsID = "Player Menu";
		[SerializeField] string thirdPersonCamPropsID = "Player Menu";

		[SerializeField] string thirdPersonCamPropsID2 = "Player Pause";

        [SerializeField] bool tryLoadSavedData;

        #endregion

        #region Hide Inspector

        [HideInInspector] public InGameHud inGameHud;
		[HideInInspector] public PlayerMenuEnabler menuEnabler;

		#endregion


		/// <summary>
		/// Offset in the camera's local space where the menu is placed each LateUpdate.
		/// </summary>
		[SerializeField] Vector3 menuPositionFixer;

		#region Private ds

		AgentHealth				agentHealth;
		UserInput				userInput;
		LookIKManager			lookIKMan;
		LookIKController		lookIKController;
		GearSwtich				gearSwtich;
		PlayerWeaponManager		plWm;

        CameraManager			camMan;
		CamSystemController		camController;
		PlayerDisabler			plDisabler;

		RectTransform			menuRect;

		CharacterManager		characterManager;

		ItemMenuTab				itemTab;

		/// <summary>
		/// Remembers whether gear switching was enabled when the pause menu opened, so resuming
		/// only re-activates it if it was on.
		/// </summary>
		bool isGearEnable;

		/// <summary>
		/// The same key is used for PlayerDisabler, look IK and camera overrides, so one release
		/// call per system undoes the menu's changes.
		/// </summary>
		static readonly string _overrideID = "PlayerMenuHudManager";

		#endregion

		#region Public State

		[HideInInspector] public bool isgod;
		public ItemMenuTab ItemTab => itemTab;

        #endregion

        void Awake()
        {
			// Needs PlayerSlot.Instance to exist already; the menu enabler gets a back-reference
			// to this manager.
			PlayerSlot playerSlot = PlayerSlot.Instance;
			inGameHud = playerSlot.hud;
			menuEnabler = playerSlot.playerMenuEnabler;
            menuEnabler.menuNHudManager = this;

			StartUp(new PlayerMenuManagerController());

			gearSwtich		= GetComponent<GearSwtich>();
			agentHealth		= GetComponent<AgentHealth>();
			userInput		= GetComponent<UserInput>();
			// The examine panel shares this character's input component, which must be fetched
			// first.
			menuEnabler.ExaminePanel.userInput = userInput;
			plDisabler		= GetComponent<PlayerDisabler>();
			characterManager = GetComponent<CharacterManager>();

			lookIKMan		= GetComponent<LookIKManager>();

			camMan = GetComponent<CameraManager>();
            plWm = GetComponent<PlayerWeaponManager>();
            if (MainUI.Instance.levelManager)
            {
                MainUI.Instance.levelManager.Plmm = this;
            }
            DebugLogConsole.AddCommand<bool>("god", "无敌模式，1开启，0取消", GodMode);
            if (camMan && camMan.ThirdPersonCam)
            {
                // Starts the third-person camera from the character's yaw (y) and pitch (x).
                camMan.ThirdPersonCam.startRotationsHV = new Vector2(transform.rotation.eulerAngles.y, transform.rotation.eulerAngles.x);
            }
        }

        private void Start()
        {
            if (menuEnabler)
            {
                menuRect = menuEnabler.GetComponent<RectTransform>();
				itemTab = menuEnabler.GetTab<ItemMenuTab>();
				itemTab._ItemMatrix.OnPointerEnterCell += OnPointerEnterCell;
            }

			if (inGameHud)
			{
				inGameHud.SetHealth(Mathf.RoundToInt(agentHealth.Health), Mathf.RoundToInt(agentHealth.MaxHealth));
            }

            if (lookIKMan)
			{
				// The controller is only created here. It takes effect when the menu opens and
				// OnPlayerMenuActivateAction installs it as an override.
				lookIKController	= lookIKMan.CreateController(lookIKPropsID);
			}
			if (camMan)
			{
				camController	= camMan.CreateController(CameraMode.THIRDPERSON, thirdPersonCamPropsID);
			}
			// Full weight, so the character looks fully at the menu or the hovered cell while the
			// override is active.
			if(lookIKController!=null)lookIKController.targetWeight = 1.0f;
		}

        private void LateUpdate()
        {
			// Places the menu at the camera-relative offset. Its final rotation takes the
			// character's x and z Euler angles and the camera's yaw.
			if (menuRect && menuEnabler && menuEnabler.IsPlayerMenuActive && camController != null && camMan.ThirdPersonRealCamTransform)
			{
                menuRect.transform.position = camMan.ThirdPersonRealCamTransform.TransformPoint(menuPositionFixer);
                    menuRect.transform.LookAt(camMan.ThirdPersonRealCamTransform);
					menuRect.transform.rotation = Quaternion.Euler(transform.rotation.eulerAngles.x, camMan.ThirdPersonRealCamTransform.rotation.eulerAngles.y, transform.rotation.eulerAngles.z);
            }
			// Health is pushed again whenever AgentHealth flags it as changed.
			if (agentHealth.needUpdate && inGameHud)
			{
				inGameHud.SetHealth(Mathf.RoundToInt(agentHealth.Health), Mathf.RoundToInt(agentHealth.MaxHealth));
            }
        }

        /// <summary>
        /// All three listeners and the menu event subscription are removed in OnDisable, so each
        /// enable and disable pair stays balanced.
        /// </summary>
        private void OnEnable()
        {
			if(!userInput)
			{
				userInput	= GetComponent<UserInput>();
			}
			if(userInput)
			{
				userInput.ListenButton( DefinedControls.SwitchSide, SwitchSide, ButtonListenType.Down );
			}
			if(userInput)
			{
				userInput.ListenButton( DefinedControls.Inventory, OpenCloseInventoryPanel, ButtonListenType.Down );
			}
			if (userInput)
			{
				userInput.ListenButton(DefinedControls.Pause, OpenClosePauseMenu, ButtonListenType.Down);
            }
			if(menuEnabler)
			{
				menuEnabler.OnPlayerMenuActivateAction += OnPlayerMenuActivateAction;
			}
        }

        protected void SwitchSide()
		{
            // Ignored in first-person. A 0.25 s debounce applies: presses at t=10.0 and 10.3 both
            // switch sides, but a press at 10.2 is ignored.
            if (PlayerSlot.Instance.tpsCamera.fps) return;

            if (Time.time - lastSideSwitchTime > 0.25f)
			{
				camMan.ThirdPersonCam.SideSwitched = !camMan.ThirdPersonCam.SideSwitched;
                lastSideSwitchTime = Time.time;
			}
        }

        /// <summary>
        /// Only the pause listener is removed; side switching and the inventory still respond.
        /// </summary>
        public void GameOver()
        {
            if (userInput)
            {
                userInput.CancelListenButton(DefinedControls.Pause, OpenClosePauseMenu, ButtonListenType.Down);
            }
        }

		private void OnDisable()
		{
			if (!userInput)
			{
				userInput = GetComponent<UserInput>();
			}
			if(userInput)
			{
				userInput.CancelListenButton( DefinedControls.SwitchSide, SwitchSide, ButtonListenType.Down );
			}
			if (userInput)
			{
				userInput.CancelListenButton( DefinedControls.Inventory, OpenCloseInventoryPanel, ButtonListenType.Down );
			}
			if (userInput)
			{
				userInput.CancelListenButton(DefinedControls.Pause, OpenClosePauseMenu, ButtonListenType.Down);
            }
			if (menuEnabler)
			{
				menuEnabler.OnPlayerMenuActivateAction -= OnPlayerMenuActivateAction;
			}
        }

        private void OnDestroy()
        {
            if (itemTab != null)
            {
                itemTab._ItemMatrix.OnPointerEnterCell -= OnPointerEnterCell;
            }
        }



        #region UI Controls


        float lastSideSwitchTime;

        private void OpenClosePauseMenu()
		{
			// Nothing happens while the examine panel is open or pausing is not allowed.
			if (!menuEnabler.CanPause())
			{
				return;
			}
			if(!menuEnabler.ExaminePanel.gameObject.activeInHierarchy)
			{
				// When PauseGame(true) returns true, the gear switch's enabled state is saved and
				// it is deactivated. Otherwise it is reactivated only if that saved state was
				// enabled.
				if (menuEnabler.PauseGame(true))
				{
					isGearEnable = gearSwtich.enabled;
					gearSwtich.DisActive();
                }
				else
				{
					if (isGearEnable)
					{
						gearSwtich.Active(true);
					}
				}
            }

		}

		void OpenCloseInventoryPanel()
		{
            if (menuEnabler)
			{
				menuEnabler.EnableTab(menuEnabler.GetTab<ItemMenuTab>());
            }
        }

        private void GodMode(bool _on)
        {
			// God mode cannot be changed while the agent is dead.
			if(agentHealth.IsDead)
			{
                Debug.Log("角色已经被击倒，无法设置无敌模式");
				return;
            }

            agentHealth.Isgod = _on;
			if (_on)
			{
                Debug.Log("无敌模式启动");
            }
			else
			{
                Debug.Log("无敌模式关闭");
            }
        }

		#endregion

		/// <summary>
		/// Rounds for display; for example, 57.6 of 100 shows as 58 of 100.
		/// </summary>
		protected override void OnHealthChanged(float health, float maxHealth)
		{
			base.OnHealthChanged(health, maxHealth);
			if(inGameHud)
			{
				inGameHud.SetHealth(Mathf.RoundToInt(health), Mathf.RoundToInt(maxHealth));
            }
        }

		/// <summary>
		/// Does nothing without a PlayerDisabler. _forLocomMan decides whether locomotion is also
		/// disabled while the menu is open. The look-IK controller is aimed at the menu when the
		/// menu activates. Deactivating releases everything stored under _overrideID.
		/// </summary>
		public void OnPlayerMenuActivateAction(bool _isActivated, bool _forLocomMan = true)
		{
			if(plDisabler)
			{
				if(_isActivated)
				{
					if(_forLocomMan)
					{
						plDisabler.OverrideDisableManagers(DMgrs.WeaponMan | DMgrs.LocomMan | DMgrs.CoverMan | DMgrs.ThrowMan, _overrideID, GameManager.playerMenuNHudManagerOnMenuActivatePriority);
					}
					else
					{
						plDisabler.OverrideDisableManagers(DMgrs.WeaponMan | DMgrs.CoverMan | DMgrs.ThrowMan, _overrideID, GameManager.playerMenuNHudManagerOnMenuActivatePriority);
                    }

					if (lookIKController != null && lookIKMan)
					{
						lookIKMan.OverrideController(_overrideID, GameManager.playerMenuNHudManagerOnMenuActivatePriority, lookIKController);
						lookIKController.lookAtTransform = menuRect;
					}
					if(camController!=null && camMan)
					{
						camMan.OverrideController(_overrideID, GameManager.playerMenuNHudManagerOnMenuActivatePriority, camController);
                    }
				}
				else
				{
					plDisabler.ReleaseDisabledManagers(_overrideID);
					if(lookIKMan)
					{
						lookIKMan.ReleaseController(_overrideID);
					}
					if(camMan)
					{
						camMan.ReleaseController(_overrideID);
					}
				}
			}
        }


		/// <summary>
		/// While the menu's look controller exists, the head follows whichever item cell the
		/// pointer is over.
		/// </summary>
		private void OnPointerEnterCell(Transform _cellTransform)
		{
			if(lookIKController!=null)
			{
				lookIKController.lookAtTransform = _cellTransform;
			}
        }

	}

	/// <summary>
	/// Has no members; it only supplies the controller type for the layered base.
	/// </summary>
	public class PlayerMenuManagerController
	{

	}
}
