/*
 * Keeps one persistent instance that spawns and removes the controlled object, which is either a
 * character prefab or a car, and switches the HUD, camera, cursor and pause-menu blind to match.
 * Static fields (playerTransform, inCar, _curPlayerPerf, _pos, _curDetailSetting) hold the current
 * object and the spawn choice for other code to read. Getting into a car blinds the menu, waits
 * one real second, hides the character in _tempPlayer, then spawns the car 0.1 s later; getting
 * out destroys the car and restores _tempPlayer after another second. Save and load move health,
 * weapon ammo and inventory through the item matrix, keyed by the character's save file name.
 */
using System.Collections;
using System.Collections.Generic;
using Assets.IntenseTPS.Scripts.Controllers.GameCameras.Cameras;
using Assets.IntenseTPS.Scripts.Inventory;
using Assets.IntenseTPS.Scripts.Inventory.PlayerMenu;
using Assets.IntenseTPS.Scripts.Inventory.PlayerMenu.ItemMenuTab;
using Assets.IntenseTPS.Scripts.Level;
using Assets.IntenseTPS.Scripts.UI;
using Assets.IntenseTPS.Scripts.Vehicles;
using UnityEngine;
using UnityEngine.UI;
using Assets.IntenseTPS.Scripts.Controllers.Humanoid.Player;

namespace Assets.IntenseTPS.Scripts.Common
{
	public class PlayerSlot : MonoBehaviour
	{
		/// <summary>
		/// Detail flags applied to the next spawned character; an empty list makes PlayerSpawn use
		/// the character's default details instead.
		/// </summary>
		public static List<bool> _curDetailSetting=new List<bool>();

		[Header("***use to connet player and other ui part***")]
		public PlayerMenuEnabler playerMenuEnabler;
		[HideInInspector]
		public static Transform playerTransform=null;  
        public static string  _saveFileName="";  
		public Transform moveRefer;
		public InGameHud hud;
		public ScreenSpaceWorldTipGenerator tipGenerator;
		public ThirdPersonCamera tpsCamera;
		public Camera uiCamera;

		public ItemMenuTab itemTab;
		public WeaponSlot primaryWeaponSlot;
		public WeaponSlot secondaryWeaponSlot;
		public ExaminePanel examinePanel;
		public CharacterWindows characterWindow;
		[Header("***ui styer***")]
		public Image itemTabBack;
		public Image itemTabLogo;

		public static bool inCar = false;
		public static bool firstSetUp = true;
        public static GameObject _curPlayerPerf;
		/// <summary>
		/// Reads the save file name from the chosen prefab's CharacterManager, giving an empty
		/// string when the prefab has none.
		/// </summary>
		public static string _curPlayerCode { get{
			CharacterManager _cm=_curPlayerPerf.GetComponent<CharacterManager>();
			if (_cm){return _cm.saveFileName;}
			return "";
		}}

		public static Vector3 _pos;
		private Assets.IntenseTPS.Scripts.Controllers.Humanoid.Gear.Weapon.PlayerWeaponManager _wp;

		private Transform _tempPlayer;
		private static Faction _faction;

		/// <summary>
		/// Having no controlled object counts as dead. A car without AgentHealth is checked through
		/// its input modder's health.
		/// </summary>
		public static bool _playerDead { get{
			if(!playerTransform){return true;}
			AgentHealth ah=playerTransform.GetComponent<AgentHealth>();
			if (!ah){
				ah=playerTransform.GetComponent<CarManagerInputModder>().health;
			}
			if (!ah){return true;}
			return ah.IsDead;
		}}

		/// <summary>
		/// True while the pause menu is blacked out or the game is paused.
		/// </summary>
		public static bool binding { get{
			return Instance.playerMenuEnabler.pauseMenu.inblack||GameManager.gamePased;
			
		}}

		#region Spawn /Destroy PlayerControl
		public void Awake()
		{
			SetupSingelton();
			hud.DisableHud();
		}

		public void PlayerSpawn()
		{
			// Does nothing while an object is already controlled, so callers must destroy the
			// current player first, as WaitDestroyPlayer does.
			if(playerTransform){return;}
			if(!_curPlayerPerf){return;}

			// Parenting under this DontDestroyOnLoad object keeps the character alive across scene
			// loads.
			GameObject player=Instantiate(_curPlayerPerf,_pos, new Quaternion(),transform);//player==curant player
			List<bool> _playerDetail=_curDetailSetting;

			CharacterManager _cm=player.GetComponent<CharacterManager>();
			if(_playerDetail.Count!=0){		
			_cm.SetAllCharacterDetails(_playerDetail);
			}else{
			_cm.SetAllCharacterDetailsDef();
			}

			itemTabBack.color=_cm.color;
			itemTabLogo.sprite=_cm.logo;
			playerTransform =player.transform;
			_wp=player.GetComponent<Assets.IntenseTPS.Scripts.Controllers.Humanoid.Gear.Weapon.PlayerWeaponManager>();
			GenSingleton<MainUI>.Instance.achievementWindow.playerWeapon=_wp;
			GenSingleton<MainUI>.Instance.achievementWindow.SetFormSave();
			// Saving depends on this name; DestroyPlayer clears it, and SaveFileForPlayer then
			// returns early.
			_saveFileName=_cm.saveFileName;
			 
			MainUI.ActiveHud(true);
			tpsCamera.FreeLook(false);
			 

			hud.EnableHud();
			hud.HudType(true);

			tipGenerator.gameObject.SetActive(true);
			

			Cursor.visible = false;
            Cursor.lockState = CursorLockMode.Locked;

			playerMenuEnabler.pauseMenu.Blind(false);
			// Cleared on every spawn and set back to true only by ClearSlot.
			firstSetUp=false;
			inCar=false;

			GenSingleton<MainUI>.Instance.StartPlayerUi(playerTransform);
		}
		public void DestroyPlayer()
		{
			// Assumes playerTransform is a character and not a car, because it reads
			// CharacterManager.
			playerTransform.GetComponent<CharacterManager>().ClearUi();
			hud.DisableHud();

			if(itemTab){
			primaryWeaponSlot.Clear();
			secondaryWeaponSlot.Clear();
			itemTab._ItemMatrix.ClearInventory();
			}
			Destroy(playerTransform.gameObject);

			Cursor.visible = true;
			Cursor.lockState = CursorLockMode.None;
			playerTransform = null;
			primaryWeaponSlot._plm=null;
			secondaryWeaponSlot._plm=null;
			_wp=null;
			_saveFileName="";
		}

#endregion
		#region Spawn /Destroy VehicleControl

		/// <summary>
		/// Uses the faction cached by LoadFileForPlayer and _wp from the character, which stays set
		/// while the character is hidden. The car spawns 0.5 units above the given point.
		/// </summary>
		public void CarSpawn(GameObject _car,Vector3 _post,Quaternion _rat)
		{
			 
			tpsCamera.FpsCam(false);
			tpsCamera.ChangeFov(0,false);
			GameObject car=Instantiate(_car,_post+new Vector3(0,0.5f,0), _rat,transform);
			 
			tpsCamera.FreeLook(false);

			CarManagerInputModder carInput=car.GetComponent<CarManagerInputModder>();
			if(carInput){carInput.Ints(_faction,_wp.downEnding);}
			inCar=true;
			// From here playerTransform is the car, while WaitInCar has put the character in
			// _tempPlayer.
			playerTransform=car.transform;
			hud.EnableHud();
			hud.HudType(false);

			Cursor.visible = false;
			Cursor.lockState = CursorLockMode.Locked;

			playerMenuEnabler.pauseMenu.Blind(false);
			firstSetUp=false;
			GenSingleton<MainUI>.Instance.StartPlayerUi(playerTransform);
		}

		/// <summary>
		/// Removes only the car; the hidden character in _tempPlayer is left for WaitOffCar.
		/// </summary>
		public void DestroyCar()
		{
			hud.DisableHud();
			Destroy(playerTransform.gameObject);

			playerTransform=null;
		}

		/// <summary>
		/// Loads the file named by the character's CharacterManager and caches its faction in
		/// static _faction for later car spawns.
		/// </summary>
		public void LoadFileForPlayer()
		{
			if(!playerTransform){return;}
			AgentHealth _ah=playerTransform.GetComponent<AgentHealth>();
			Assets.IntenseTPS.Scripts.Controllers.Humanoid.Gear.Throwable.PlayerThrowableManager _throwableManager=playerTransform.GetComponent<Assets.IntenseTPS.Scripts.Controllers.Humanoid.Gear.Throwable.PlayerThrowableManager>();
			string _fileName=playerTransform.GetComponent<CharacterManager>().saveFileName;

			_faction=_ah.faction;
			float _heath=100;
			string _pid,_sid;
			int pa,pc,sa,sc;

            itemTab._ItemMatrix.LoadInventoryFromFile(_fileName,out itemTab.cellMatrixProps.DropDestroyPanel.recoveryProgres,out _heath,out _pid,out _sid,out pa,out pc,out sa,out sc);
			// A stored health of -1 means full health.
			if(_heath==-1){
				_ah.health=_ah.maxHealth;
			}else{
				_ah.health=_heath;
			}
			hud.SetHealth(Mathf.RoundToInt(_ah.Health),Mathf.RoundToInt(_ah.MaxHealth));

            // Counts come before ammo here (pc, pa), the same order SaveInventory takes.
            _wp.LoadGuns(_pid,_sid,pc,pa,sc,sa);

			itemTab.cellMatrixProps.DropDestroyPanel.TestRecovery();
			hud.DisableThrowablePanel();
			// Each throwable ID found in the inventory matrix is re-added to the throwable manager
			// after the HUD panel is hidden.
			if(itemTab.GetThrowableIDOfMatrix().Count!=0){
				foreach(string _s in itemTab.GetThrowableIDOfMatrix()){	
					_throwableManager.AddGear(_s);
				}
			}
			 

		}

		public void SaveFileForPlayer()
		{
			if(!_wp||_saveFileName==""){return;}
			int pa,pc,sa,sc;
			GetPlayerWnpData(out pa,out pc,out sa,out sc);
			
			if(itemTab){
				float _he=_wp.Ah.health;
				// Saved health is clamped to between a quarter of max and max. Example: with max
				// 100, health 10 saves 25, health 120 saves 100, and health 60 stays 60.
				if( _he< _wp.Ah.maxHealth*0.25f){
					_he=Mathf.FloorToInt(_wp.Ah.maxHealth*0.25f);

				}else if (_he>_wp.Ah.maxHealth){
					_he=Mathf.FloorToInt(_wp.Ah.maxHealth);
					print(_he);
				}
				itemTab._ItemMatrix.SaveInventory(_saveFileName,itemTab.cellMatrixProps.DropDestroyPanel.recoveryProgres,_he,_wp.primaryID,_wp.secondaryID,pc,pa,sc,sa);
			}
		}

		/// <summary>
		/// pa=primaryAmmo;pc=primaryCount;sa=secondaryAmmo;sc=secondaryCount;
		/// </summary>
		private void GetPlayerWnpData(out int pa,out int pc,out int sa,out int sc)
		{
			// The drawn weapon's live clip count and projectile ID come from GearSwtich._dr, and
			// the holstered weapon's values come from _wp's stored fields. Example: with secondary
			// false and a drawn clip of 12 using projectile ID 3, pa=3 and pc=12. Without _dr, the
			// drawn slot gets 0 and 0.
			if(!_wp){pa=0;pc=0;sa=0;sc=0;return;}

			Assets.IntenseTPS.Scripts.Controllers.Humanoid.Gear.Weapon.GearSwtich _swt=_wp.GetComponent<Assets.IntenseTPS.Scripts.Controllers.Humanoid.Gear.Weapon.GearSwtich>();

			int _ammoID=0;
			int _ammo=0;
			if(_swt._dr){
			_ammo= _swt._dr._RWeaponPropholder.CurClipProjectileCount;
			_ammoID=_swt._dr._RWeaponPropholder.CurrentProjectileID;
			}
			if(!_wp.secondary){
				pa=_ammoID;
				pc=_ammo;
				sa=_wp.secondaryAmmo;
				sc=_wp.secondaryCount;
			}else{
				pa=_wp.primaryAmmo;
				pc=_wp.primaryCount;
				sa=_ammoID;
				sc=_ammo;	
			}
		}

		
		/// <summary>
		/// Returns the slot to its first-setup state, so the next spawn counts as the first one
		/// again.
		/// </summary>
		public void ClearSlot()
		{
			// Destroy Inventory
			if(!playerTransform){return;}

			// In a car playerTransform is the car, so the car and the character hidden in
			// _tempPlayer are destroyed.
			if(!inCar){DestroyPlayer();}else{

			primaryWeaponSlot.Clear();
			secondaryWeaponSlot.Clear();
			itemTab._ItemMatrix.ClearInventory();		
			 
			Destroy(playerTransform.gameObject);
			Destroy(_tempPlayer.gameObject);
			_tempPlayer=null;
			tipGenerator.ClearTips();
			playerTransform=null;
			primaryWeaponSlot._plm=null;
			secondaryWeaponSlot._plm=null;
			_wp=null;
			_saveFileName="";
			}
			tipGenerator.ClearTips();
			firstSetUp=true;
		}

		/// <summary>
		/// The menu is blinded at once, and the real work waits one second in WaitInCar.
		/// </summary>
		public void InCar(Transform _taget,GameObject _car)//in car
		{
			playerMenuEnabler.pauseMenu.Blind(true);
			StartCoroutine(WaitInCar(_taget,_car));
		}

		public void OffCar(Vector3 pos, Transform _taget,GameObject _ent)//off car
		{
			playerMenuEnabler.pauseMenu.Blind(true);
			_tempPlayer.position= pos;
			Vector3 _position = _taget.position;
			Quaternion _rat=_taget.rotation;
			// DestroyCar sets playerTransform to null, so for the next second _playerDead reports
			// true until WaitOffCar restores the character.
			inCar=false;
			DestroyCar();
			Instantiate(_ent,_position, _rat);
			StartCoroutine(WaitOffCar());
		}
		
		/// <summary>
		/// Re-enables the hidden character, restarts its camera manager, shows the on-foot HUD and
		/// empties _tempPlayer.
		/// </summary>
		public IEnumerator WaitOffCar()
		{
			yield return new WaitForSecondsRealtime(1);
			playerMenuEnabler.pauseMenu.Blind(false);
			playerTransform=_tempPlayer;
			GenSingleton<MainUI>.Instance.StartPlayerUi(playerTransform);
			_tempPlayer.GetComponent<CharacterManager>().DisEnablePlayer(true);
			_tempPlayer.GetComponent<Assets.IntenseTPS.Scripts.Controllers.GameCameras.CameraManager>().CamStartUp();
			hud.EnableHud();
			hud.HudType(true);
			_tempPlayer=null;
		}

		public IEnumerator WaitInCar(Transform _tag,GameObject _car)
		{	yield return new WaitForSecondsRealtime(1);
			_tempPlayer=playerTransform;
			playerTransform.GetComponent<CharacterManager>().DisEnablePlayer(false);
			tpsCamera.RestCamera();

			// Forward is projected onto the horizontal plane so the car spawns upright. For
			// example, a forward of (0.6, 0.8, 0) becomes the direction (1, 0, 0).
			Vector3 _sf = new Vector3(_tag.forward.x,0,_tag.forward.z);
			_tag.transform.up=Vector3.up;
			_tag.forward=_sf;

		 
			Vector3 _position = _tag.position;
			Quaternion _r=_tag.rotation;

			// The pose is captured first because _tag is destroyed together with its parent, so
			// _tag must have a parent.
			Destroy( _tag.parent.gameObject);
			StartCoroutine(DelayIns(_car,_position,_r));
		 
		}

		public IEnumerator DelayIns(GameObject _o,Vector3 _p,Quaternion _r){//wait for another script job
			yield return new WaitForSecondsRealtime(0.1f);
			CarSpawn(_o,_p,_r);
		}

#endregion

 

		/// <summary>
		/// The position goes into static _pos, which the next PlayerSpawn uses. After one second
		/// the player is destroyed and character selection opens without free look.
		/// </summary>
		public void ReloadPlayer(Vector3 pos)
		{
			playerMenuEnabler.pauseMenu.Blind(true);
			_pos=pos;
			StartCoroutine(WaitDestroyPlayer());
		}

		public void MovePlayer( Vector3 _pos, Quaternion _rat)
        {		
			playerTransform.position=_pos;
			playerTransform.rotation=_rat;

			// Clearing velocity stops the moved body from keeping its old momentum.
			Rigidbody _rg=playerTransform.GetComponent<Rigidbody>();
			if(_rg){
				_rg.velocity=new Vector3(0,0,0);
			}

		}

		public IEnumerator WaitDestroyPlayer()
		{
			yield return new WaitForSecondsRealtime(1);
			DestroyPlayer();
			SeletPlayer(false);
		}

		public void SeletPlayer(bool _freelook)
		{
			// The same flag drives the window, the camera's free look and whether tips are shown.
			characterWindow.ShowWindow(_freelook);

			MainUI.ActiveHud(false);

			hud.DisableHud();
			tpsCamera.FreeLook(_freelook);
			tipGenerator.gameObject.SetActive(_freelook);

		}

		public void KillReward(float _reward)
		{
			 
			DropDestroySliderPanel  ddcp=	itemTab.cellMatrixProps.DropDestroyPanel;
			// The reward is added to recovery progress, and TestRecovery then evaluates the new
			// total.
			ddcp.recoveryProgres=ddcp.recoveryProgres+_reward;
			ddcp. TestRecovery();

		 
		}

		public void ForecColseM()
		{
			
		   // Closes the pause menu and clears both of the enabler's active flags.
		   playerMenuEnabler.pauseMenu.OpenPauseMenu(false,false);
		   playerMenuEnabler._isActive=false;
	       playerMenuEnabler.pauseMenuon=false;

		}


	#region singeton	
		public static PlayerSlot _instance;
		public static PlayerSlot Instance
		{
			get { return _instance; }
		}
		private void SetupSingelton()
		{
			// The first instance wins; any later copy destroys its own game object.
			if (_instance != null)
			{
				Destroy(gameObject);
				return;
			}

			_instance = this;
			DontDestroyOnLoad(gameObject);
			
			tpsCamera.Cam.GetComponent<AudioListener>().enabled=true;
		}
#endregion
	}
}
