/*
 * Drives a ranged weapon for the player character by turning button input into gear commands (aim,
 * unaim, fire, reload, holster, pull out) and reacting when those commands are processed. Awake
 * looks up the player components, creates third-person camera controllers and registers input
 * handlers. Aim commands swap the camera props and bind Fire to either a single press or a held
 * button, and unaim removes that binding again. Every LateUpdate casts rays to find the point the
 * weapon aims at, which feeds the look IK, the laser line and a once-per-second faction check.
 * Firing, reloading and cancelled reloads push clip and inventory counts to the in-game HUD.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Assets.IntenseTPS.Scripts.Controllers.Humanoid;
using Assets.IntenseTPS.Scripts.Controllers.Humanoid.Locomotion;
using Assets.IntenseTPS.Scripts.Controllers.Humanoid.Gear.Weapon;
using Assets.IntenseTPS.Scripts.Controls;
using Assets.IntenseTPS.Scripts.Common;
using Assets.IntenseTPS.Scripts.Controllers.GameCameras;
using Assets.IntenseTPS.Scripts.Controllers.GameCameras.Cameras;
using Assets.IntenseTPS.Scripts.Controllers.GameCameras.Cameras.CameraShakers;
using Assets.IntenseTPS.Scripts.Controllers.Humanoid.LookIK;
using Assets.IntenseTPS.Scripts.Inventory;
using Assets.IntenseTPS.Scripts.Controllers.Humanoid.Gear.Throwable;


namespace Assets.IntenseTPS.Scripts.Controllers.Humanoid.Gear.Weapon.RangedWeapons
{
    /// <summary>
    /// Player-side weapon driver; the input bindings registered here are cancelled in OnDestroy
    /// with the same arguments, so the two lists must be kept in step.
    /// </summary>
    public class PlayerRangedWeaponDriver : RangedWeaponDriver
    {
        #region Публичные свойства

        /// <summary>
        /// Vertical camera offset applied by OnCrouchOrStand while crouching; standing resets it to
        /// 0.
        /// </summary>
        public static readonly float additionalCameraYOnCrouch = -0.25f;
                          
        #endregion Публичные свойства

        #region Частные поля

        /// <summary>
        /// Copied into every fire command; true while seim is set, when Fire is bound to
        /// button-down and each press fires once.
        /// </summary>
        private bool _ignoreFireSpeed;
        /// <summary>
        /// Counts down while aiming; Fire1UnAim only drops a hip-fire aim once this and
        /// _blindAimTimer are both below zero.
        /// </summary>
        private float _hipFireTimer;
        /// <summary>
        /// Counts down while aiming; gates unaiming from BLINDUP on its own and from HIPFIRE
        /// together with _hipFireTimer.
        /// </summary>
        private float _blindAimTimer;

        /// <summary>
        /// Child of the third-person camera placed 5000 units ahead of it, handed to the
        /// turned-weapon locomotion controller as its turn target.
        /// </summary>
        private Transform _turnedLocomotionTurnTo;
        /// <summary>
        /// Child of the third-person camera that UpdateFireToPosition moves onto the aim point for
        /// the look IK controller.
        /// </summary>
        private Transform _lookIKLookAtTransform;
        /// <summary>
        /// Time of the last shot or dry-fire sound; used to space dry-fire sounds at least 0.5 s
        /// apart.
        /// </summary>
        private float _lastDryAudioPlayTime;

        private PlayerThrowableManager plThrManager;

        /// <summary>
        /// Set from FireMode == 1 in Awake and flipped by FireMode(); true binds Fire to
        /// button-down, false binds it to button-press (held).
        /// </summary>
        bool seim = false;
        /// <summary>
        /// Set only when aiming comes from the Sight button, passed to EnableSight, and cleared on
        /// unaim and destroy.
        /// </summary>
        bool sight = false;
        /// <summary>
        /// Unscaled seconds the Light button has been held; reaching 0.5 s turns the hold into a
        /// Laser() call.
        /// </summary>
        float keytimer;
        /// <summary>
        /// True between Light button-down and either release or the 0.5 s hold threshold.
        /// </summary>
        bool pressed;
        /// <summary>
        /// Player's health component, looked up lazily by FirendCheck for its faction.
        /// </summary>
        AgentHealth health;
        /// <summary>
        /// Unscaled seconds since the last FirendCheck; it runs once this reaches 1.
        /// </summary>
        private float firendCheckTimer;

        #endregion /Частные и защищенные поля

        #region Свойства

        protected UserInput userInput { get; private set; }

        protected CameraManager camMan { get; private set; }

        protected CamSystemController curCamController { get; private set; }

        /// <summary>
        /// Параметры камеры: от третьего лица - бездействие
        /// </summary>
        protected ThirdPersonCamProps idleCamP { get; private set; }

        /// <summary>
        /// Параметры камеры: от третьего лица - целится от бедра вверх
        /// </summary>
        protected ThirdPersonCamProps blindUpCamP { get; private set; }

        /// <summary>
        /// Параметры камеры: от третьего лица - целится в прицел
        /// </summary>
        protected ThirdPersonCamProps sightCamP { get; private set; }

        /// <summary>
        /// Параметры камеры: от третьего лица - целится в прицел оптический
        /// </summary>
        protected ThirdPersonCamProps scopeCamP { get; private set; }

        /// <summary>
        /// Scope overlay on the agent; enabled for SIGHT aiming and disabled on every unaim.
        /// </summary>
        protected ScreenSpaceSight ssScope { get; private set; }

        [HideInInspector]
        public PlayerWeaponManager PlWeaponMan { get; private set; }

        #endregion /Свойства

        #region Методы Unity

        /// <see cref="RangedWeaponDriver.Awake()"/>
        protected override void Awake()
        {
            // Runs before the early return so the base driver is always initialised, even when
            // this driver has no owner or props.
            base.Awake();

            // Without an owner or weapon props nothing below can work, so no input, camera or HUD
            // setup happens.
            if (CurrentGearOwner == null || _RWeaponPropholder == null)
                return;

            if (locomMan != null)
            {
                locomMan._OnCrouchOrStandIsCrouching += OnCrouchOrStand;
            }

            userInput = AgentTransform.GetComponent<UserInput>();
            PlWeaponMan = AgentTransform.GetComponent<PlayerWeaponManager>();

            plThrManager = AgentTransform.GetComponent<PlayerThrowableManager>();

            camMan = AgentTransform.GetComponent<CameraManager>();
            if (camMan != null)
            {
                // Each CreateController call overwrites curCamController, so after these three
                // calls it holds the blind-up controller; only the Cam_Props of each are kept.
                curCamController=camMan.CreateController(CameraMode.THIRDPERSON, _RWeaponPropholder.PlayerCamPropsIDIdle);
                if(curCamController!= null && curCamController.ThirdPersonController!=null) {
                    idleCamP = curCamController.ThirdPersonController.Cam_Props;
                }
                curCamController = camMan.CreateController(CameraMode.THIRDPERSON, _RWeaponPropholder.PlayerCamPropsIDAimSight);
                if (curCamController != null && curCamController.ThirdPersonController != null)
                {
                    sightCamP = curCamController.ThirdPersonController.Cam_Props;
                }
                curCamController = camMan.CreateController(CameraMode.THIRDPERSON, _RWeaponPropholder.PlayerCamPropsIDAimBlindUp);
                if (curCamController != null && curCamController.ThirdPersonController != null)
                {
                    blindUpCamP = curCamController.ThirdPersonController.Cam_Props;
                }
            }
            // FireMode 1 starts in single-press mode; any other value starts in held mode, and
            // only FireMode 0 lets the selector toggle it later.
            if (_RWeaponPropholder.FireMode == 1)
            {
                seim = true;
            }
            else {
                seim = false;
            }
            PlWeaponMan.InGameHud.FireMode(seim);

            ssScope = AgentTransform.GetComponent<ScreenSpaceSight>();

            if (userInput)
            {
                // Fire1Aim is bound to both Down and Press, so it is retried every frame the
                // button is held until an aim is accepted.
                userInput.ListenButton(DefinedControls.Fire1, Fire1Aim, ButtonListenType.Down);
                userInput.ListenButton(DefinedControls.Fire1, Fire1Aim, ButtonListenType.Press);
                userInput.ListenButton(DefinedControls.Fire1, Fire1UnAim, ButtonListenType.Unpress);
                userInput.ListenButton(DefinedControls.Fire2, Fire2Aim, ButtonListenType.Down);
                userInput.ListenButton(DefinedControls.Fire2, Fire2Aim, ButtonListenType.Press);
                // The extra argument 10 is repeated exactly in the matching cancel in OnDestroy.
                userInput.ListenButton(DefinedControls.Fire2, Fire2UnAim, ButtonListenType.Unpress, 10);
                userInput.ListenButton(DefinedControls.Sight, SightAim, ButtonListenType.Down, 0);
            }

            // Temporary empty object used only as a template for the Instantiate calls below; the
            // clones are parented to the camera so they follow its movement.
            GameObject lTRefGo = new GameObject();
            if (camMan != null && camMan.ThirdPersonCam != null)
            {
                //Третье лицо (разворот тела влево/вправо при передвижении)
                if (locomControllerTurnedWeapon != null)
                {
                    // The clone starts 5000 units along the camera's forward and keeps that offset
                    // as a child, giving the locomotion controller a far point straight ahead of
                    // the camera.
                    _turnedLocomotionTurnTo = Instantiate(lTRefGo,
                                                          camMan.ThirdPersonCam.transform.TransformPoint(Vector3.forward * 5000f),
                                                          camMan.ThirdPersonCam.transform.rotation, camMan.ThirdPersonCam.transform).transform;
                    locomControllerTurnedWeapon.TurnToTransform = _turnedLocomotionTurnTo;
                }

                //Третье лицо ротация головы и корпуса агента (третье лицо)
                if (lookIKController != null)
                {
                    _lookIKLookAtTransform = Instantiate(lTRefGo, camMan.ThirdPersonCam.transform).transform;
                    lookIKController.lookAtTransform = _lookIKLookAtTransform;
                }            
            }

            // Only the template is destroyed; the clones live until OnDestroy removes them.
            Destroy(lTRefGo);

            // Registers this weapon with the back attachment point, with isSecondary choosing the
            // slot.
            PlWeaponMan.weaponBackPoint.WeaponLoad(gameObject, _RWeaponPropholder.isSecondary);
        }

        /// <see cref="RangedWeaponDriver.LateAwake()"/>
        protected override void LateAwake()
        {
            // HUD and throwable switch links are set here rather than in Awake, once the base late
            // setup has run.
            base.LateAwake();

            SetAllWeaponHud();

            // OnDestroy clears this link again, so it is only set while this driver exists.
            plThrManager.gearSwtich._dr = this;
        }

        /// <summary>
        /// Shows the clip count, clip size and total inventory count of the current projectile,
        /// plus its image and name; skipped if the weapon manager or HUD is missing.
        /// </summary>
        public void SetAllWeaponHud()
        {
            if (PlWeaponMan && PlWeaponMan.InGameHud)
            {
                PlWeaponMan.InGameHud.EnableProjCountNProjImg();
                PlWeaponMan.InGameHud.SetProjectileCount(_RWeaponPropholder.CurClipProjectileCount, _RWeaponPropholder.ClipMaxProjectileCount,
                PlWeaponMan.ItemTab.GetItemCount(_RWeaponPropholder.CurrentProjectileID));
                PlWeaponMan.InGameHud.SetProjectileImage(_RWeaponPropholder.ProjectileHud);
                PlWeaponMan.InGameHud.SetProjectileName(_RWeaponPropholder.ProjectileName);
            }
        }

        /// <summary> Получить целевые углы head точки и userHeadTransform.position для LookIKManager </summary>
        protected override Vector2 TargetAnglesVH
        {
            get
            {
                // Uses tryFireToPosition, not the look-at transform's position; the transform
                // check only ensures look IK was set up in Awake.
                if (_lookIKLookAtTransform != null && userHeadTransform != null && AgentTransform != null)
                    return LookIKManager.GetTargetAnglesVH(tryFireToPosition, userHeadTransform.position, AgentTransform);

                return Vector2.zero;
            }
        }

        /// <summary>
        /// Holsters when _host is true and pulls the weapon out when false; does nothing while the
        /// throwable manager is pulling out, and each command is sent only if the current gear can
        /// process it.
        /// </summary>
        public void Holster(bool _host = true)
        {
            if (plThrManager.pullout)
                return;

            if (_host)
            {
                if (_WeaponMan.CanGearNDriverProcessCommand(new GearCommandHolsterWeapon()))
                    _WeaponMan.SendCommandToCurrentActiveGearNDriver(new GearCommandHolsterWeapon());
            }
            else {
                if (_WeaponMan.CanGearNDriverProcessCommand(new GearCommandPullOutWeapon()))
                    _WeaponMan.SendCommandToCurrentActiveGearNDriver(new GearCommandPullOutWeapon());
            }
        }

        /// <summary>
        /// Sent through the weapon manager rather than fired directly, so the gear's own fire
        /// checks apply.
        /// </summary>
        private void Fire()
        {
            var cmnd = new GearCommandFireWeapon();
            cmnd.IgnoreFireSpeed = _ignoreFireSpeed;
            _WeaponMan.SendCommandToCurrentActiveGearNDriver(cmnd);
        }

        /// <summary>
        /// Called with the number of rounds fired; zero means a dry fire.
        /// </summary>
        public override void OnFire(int count)
        {
            base.OnFire(count);

            if (count == 0)
            {
                // Dry-fire sound throttle: with the last sound at t = 3.0, a dry fire at 3.3 is
                // silent and one at 3.6 plays and moves the mark to 3.6.
                if (Time.time - _lastDryAudioPlayTime > 0.5f)
                {
                    _lastDryAudioPlayTime = Time.time;
                    GameManager.WeaponSound(4);
                }
                return;
            }
            // A real shot also resets the mark, so a dry fire within 0.5 s after the last shot
            // plays no sound.
            _lastDryAudioPlayTime = Time.time;

            if (camMan != null && camMan.ThirdPersonCam != null)
            {               
                // Level 0 is the default, so camShakerLevel values outside 0 to 3 shake like level
                // 0.
                List<CamShakerBase> lstShakers = GenSingleton<GameManager>.Instance.fireCamShakersLevel0;
                switch (_RWeaponPropholder.camShakerLevel)
                {
                    case 0:
                        lstShakers = GenSingleton<GameManager>.Instance.fireCamShakersLevel0;
                        break;
                    case 1:
                        lstShakers = GenSingleton<GameManager>.Instance.fireCamShakersLevel1;
                        break;
                    case 2:
                        lstShakers = GenSingleton<GameManager>.Instance.fireCamShakersLevel2;
                        break;
                    case 3:
                        lstShakers = GenSingleton<GameManager>.Instance.fireCamShakersLevel3;
                        break;
                }
                foreach (CamShakerBase itemShaker in lstShakers)
                {
                    camMan.ThirdPersonCam.AddCameraShake(itemShaker);
                }
            }

            if (PlWeaponMan.ItemTab)
            {
                // Fired rounds are removed from the inventory as well, so the inventory count
                // includes rounds still in the clip.
                PlWeaponMan.ItemTab._ItemMatrix.DestroyItem(_RWeaponPropholder.CurrentProjectileID, count);
            }
            if (PlWeaponMan.InGameHud)
            {
                // Two calls decrease the first and second HUD counters by count, one at a time.
                PlWeaponMan.InGameHud.SetProjectileCountDec(count, 0, 0);
                PlWeaponMan.InGameHud.SetProjectileCountDec(0, count, 0);
            }
            //Alarm
            GenSingleton<MainUI>.Instance.Alarm(_RWeaponPropholder.Alarm);

            // Counts rounds fired, not trigger pulls: a call with count 3 adds one.
            PlWeaponMan.Shot++;
        }

        public override void Shake()
        {
            // Adds one default shaker picked at random; integer Random.Range excludes the upper
            // bound, giving an index from 0 to Count - 1.
            camMan.ThirdPersonCam.AddCameraShake(GenSingleton<GameManager>.Instance.defCamShakers[UnityEngine.Random.Range(0, GenSingleton<GameManager>.Instance.defCamShakers.Count)]);
        }

        public void OnAim()
        {
        }        

        /// <summary>
        /// Returns, in FirableProjectileTypes order, each projectile id other than the current one
        /// that has inventory stock and a known prefab; Reload uses the first entry as a fallback.
        /// </summary>
        public List<int> CheckForAmmo()
        {
            List<int> ids = new List<int>();

            for (int i = 0; i < _RWeaponPropholder.FirableProjectileTypes.Count; i++)
            {
                GameObject projGo;
                int count;
                int projId = _RWeaponPropholder.FirableProjectileTypes[i];
                GetCountNProjectileGoFromInventory(projId, out count, out projGo);
                if (count > 0 && projGo && projId != _RWeaponPropholder.CurrentProjectileID)
                {
                    ids.Add(projId);
                }
            }
            return ids;
        }

        /// <summary> Перезарядка, id патрона </summary>
        public bool Reload(int id)
        {
            // Refuses to reload without an item tab or weapon manager, while the weapon object is
            // inactive, or while the throwable manager is pulling out.
            if (!PlWeaponMan.ItemTab || !_WeaponMan || !gameObject.activeInHierarchy || plThrManager.pullout)
                return false;

            // A non-zero id switches the current projectile type before the inventory lookup; id 0
            // reloads the current type.
            if (id != 0)
            {
                _RWeaponPropholder.CurrentProjectileID = id;
            }

            int _projId = _RWeaponPropholder.CurrentProjectileID;
            GameObject _projGo;
            int _count;
            //count and projectileGO from inventory
            GetCountNProjectileGoFromInventory(_projId, out _count, out _projGo);

            // The check uses the same count and prefab that are sent, so the gear decides with the
            // real stock.
            if (_WeaponMan.CanGearNDriverProcessCommand(new GearCommandReloadWeapon(_count, _projGo)) == false)
                return false;

            // An explicit id always reloads, even with a full clip, since that changes ammo type;
            // unaim is sent first.
            if (id != 0)
            {
                _WeaponMan.SendCommandToCurrentActiveGearNDriver(new GearCommandUnAimWeapon());
                _WeaponMan.SendCommandToCurrentActiveGearNDriver(new GearCommandReloadWeapon(_count, _projGo));
                return true;
            }
            else if (_RWeaponPropholder.CurClipProjectileCount < _RWeaponPropholder.ClipMaxProjectileCount)
            {
                // As the inventory count includes the loaded rounds, this asks whether any round
                // is left outside the clip: clip 10 with 25 in inventory reloads, clip 10 with 10
                // in inventory does not.
                if (_count > _RWeaponPropholder.CurClipProjectileCount)
                {
                    _WeaponMan.SendCommandToCurrentActiveGearNDriver(new GearCommandUnAimWeapon());
                    _WeaponMan.SendCommandToCurrentActiveGearNDriver(new GearCommandReloadWeapon(_count, _projGo));
                    return true;
                }
                else
                {
                    // With no spare rounds of the current type, reloads with the first other
                    // usable type; true is returned whatever the nested Reload returns.
                    List<int> ids = CheckForAmmo();
                    if (ids.Count != 0)
                    {
                        Reload(ids[0]);
                        return true;
                    }
                    return false;
                }
            }

            return false;
        }

        /// <summary>
        /// Count comes from the item tab; the prefab is null when the id is not in the item
        /// dictionary.
        /// </summary>
        private void GetCountNProjectileGoFromInventory(int _id, out int _count, out GameObject _projGo)
        {
            _projGo = null;
            _count = PlWeaponMan.ItemTab.GetItemCount(_id);
            InventoryItem _fetchedItem = ItemPrefabDictionary.GetItemFromDictionary(_id);
            if (_fetchedItem)
            {
                _projGo = _fetchedItem.gameObject;
            }
        }
        private void Fire1Aim()
        {
            // Called every frame while Fire1 is held, so it stops once any aim is active.
            if (_RWeaponPropholder.IsAiming)
            {
                return;
            }

            // Hip-fire is preferred; blind-up is tried only when the controller forbids hip-fire.
            if (_WeaponMan.CanGearNDriverProcessCommand(new GearCommandAimWeapon(AimType.HIPFIRE)))
            {
                _WeaponMan.SendCommandToCurrentActiveGearNDriver(new GearCommandAimWeapon(AimType.HIPFIRE));
            }
            else if (_WeaponMan.CanGearNDriverProcessCommand(new GearCommandAimWeapon(AimType.BLINDUP)))
            {
                _WeaponMan.SendCommandToCurrentActiveGearNDriver(new GearCommandAimWeapon(AimType.BLINDUP));
            }
        }

        private void Fire2Aim()
        {
            // Fire2 does not restart a sight aim that is already active.
            if (_RWeaponPropholder.CurrentAimType == AimType.SIGHT)
            {
                return;
            }
            if (_WeaponMan.CanGearNDriverProcessCommand(new GearCommandAimWeapon(AimType.SIGHT)))
            {
                _WeaponMan.SendCommandToCurrentActiveGearNDriver(new GearCommandAimWeapon(AimType.SIGHT));
            }
        }

        private void Fire1UnAim()
        {
            // Releasing Fire1 never drops a sight aim; that is left to Fire2 or the controller
            // checks in Update.
            var aim = _RWeaponPropholder.CurrentAimType;

            if (aim == AimType.SIGHT)
            {
                return;
            }

            if(aim == AimType.HIPFIRE || aim == AimType.BLINDUP)
            {
                // Timers are reset on every aim and shot, so releasing soon after either leaves
                // the aim on; Update in this class only decrements them and never unaims on
                // expiry.
                if (aim == AimType.HIPFIRE && _hipFireTimer < 0f && _blindAimTimer < 0f)
                {
                    _WeaponMan.SendCommandToCurrentActiveGearNDriver(new GearCommandUnAimWeapon());
                }
                else if (_blindAimTimer < 0f && aim == AimType.BLINDUP)
                {
                    _WeaponMan.SendCommandToCurrentActiveGearNDriver(new GearCommandUnAimWeapon());
                }
            }

        }

        private void Fire2UnAim()
        {
            // In first-person view, releasing Fire2 keeps the sight aim.
            if (PlayerSlot.Instance.tpsCamera.fps)
            {
                return;
            }

            if (_RWeaponPropholder.CurrentAimType == AimType.SIGHT)
            {
                _WeaponMan.SendCommandToCurrentActiveGearNDriver(new GearCommandUnAimWeapon());
            }

        }

        /// <summary>
        /// Same as Fire2Aim except that sight is set before the command, so ProcessCommand passes
        /// true to EnableSight.
        /// </summary>
        private void SightAim()
        {
            if (_RWeaponPropholder.CurrentAimType == AimType.SIGHT)
            {
                return;
            }
            if (_WeaponMan.CanGearNDriverProcessCommand(new GearCommandAimWeapon(AimType.SIGHT)))
            {
                sight = true;
                _WeaponMan.SendCommandToCurrentActiveGearNDriver(new GearCommandAimWeapon(AimType.SIGHT));
            }
        }

        /// <summary>
        /// Selector handler; toggles seim only when FireMode is 0.
        /// </summary>
        void FireMode()
        {
            if (_RWeaponPropholder.FireMode != 0)
                return;
            if (seim)
            {
                seim = false;
                // While aiming the Fire binding is swapped at once so it matches the new mode;
                // when not aiming, ProcessCommand(GearCommandAimWeapon) binds the right one later.
                if (IsAiming)
                {
                    userInput.CancelListenButton(DefinedControls.Fire1, Fire, ButtonListenType.Down, 0);
                    userInput.ListenButton(DefinedControls.Fire1, Fire, ButtonListenType.Press, 0);
                }

                _ignoreFireSpeed = false;
            }
            else
            {
                seim = true;
                if (IsAiming)
                {
                    userInput.CancelListenButton(DefinedControls.Fire1, Fire, ButtonListenType.Press, 0);
                    userInput.ListenButton(DefinedControls.Fire1, Fire, ButtonListenType.Down, 0);
                }

                _ignoreFireSpeed = true;
            }

            PlWeaponMan.InGameHud.FireMode(seim);
            // Plays weapon sound index 0 as selector feedback.
            GameManager.WeaponSound(0);
        }

        void LightKeyDown()
        {
            // A disabled driver ignores the Light button.
            if (!enabled)
                return;
            pressed = true;
        }

        void LightKeyDownUp()
        {
            // Released before 0.5 s: counts as a tap and calls Light(); after a long hold Update
            // has already cleared pressed, so release does nothing.
            if (pressed)
            {
                pressed = false;
                Light();
                keytimer = 0f;
            }
        }

        protected override void OnDestroy()
        {
            // Undoes what Awake, LateAwake and the aim, pull-out and fire-mode handlers set up.
            base.OnDestroy();

            if (locomMan != null)
            {
                locomMan._OnCrouchOrStandIsCrouching -= OnCrouchOrStand;
            }

            if (_turnedLocomotionTurnTo != null)
            {
                // Destroys the camera-parented clones made in Awake, which would otherwise stay
                // under the camera.
                Destroy(_turnedLocomotionTurnTo.gameObject);
            }

            if (_lookIKLookAtTransform != null)
            {
                Destroy(_lookIKLookAtTransform.gameObject);
            }

            plThrManager.gearSwtich._dr = null;

            sight = false;

            if (userInput != null)
            {
                // Both Fire bindings and both Light bindings are cancelled whatever the current
                // mode, which covers every state the driver could be in.
                userInput.CancelListenButton(DefinedControls.Fire1, Fire1Aim, ButtonListenType.Down);
                userInput.CancelListenButton(DefinedControls.Fire1, Fire1Aim, ButtonListenType.Press);
                userInput.CancelListenButton(DefinedControls.Fire1, Fire1UnAim, ButtonListenType.Unpress);
                userInput.CancelListenButton(DefinedControls.Fire1, Fire, ButtonListenType.Down, 0);
                userInput.CancelListenButton(DefinedControls.Fire1, Fire, ButtonListenType.Press, 0);
                userInput.CancelListenButton(DefinedControls.Selector, FireMode, ButtonListenType.Down, 0);
                userInput.CancelListenButton(DefinedControls.Fire2, Fire2Aim, ButtonListenType.Down);
                userInput.CancelListenButton(DefinedControls.Fire2, Fire2Aim, ButtonListenType.Press);
                userInput.CancelListenButton(DefinedControls.Fire2, Fire2UnAim, ButtonListenType.Unpress, 10);
                userInput.CancelListenButton(DefinedControls.Sight, SightAim, ButtonListenType.Down, 0);
                userInput.CancelListenButton(DefinedControls.Light, LightKeyDown, ButtonListenType.Down, 0);
                userInput.CancelListenButton(DefinedControls.Light, LightKeyDownUp, ButtonListenType.Unpress, 0);
            }

            StopAllCoroutines();
        }

        /// <see cref="RangedWeaponDriver.Update()"/>
        protected override void Update()
        {
            // Light hold timer uses unscaled time, so the 0.5 s threshold holds even when time
            // scale changes.
            if (pressed)
            {
                keytimer += Time.unscaledDeltaTime;
                if (keytimer > 0.5f)
                {
                    pressed = false;
                    // Held for more than 0.5 s: calls Laser() once, and clearing pressed stops the
                    // later release from also calling Light().
                    Laser();
                    keytimer = 0f;
                }
            }

            if (IsAiming)
            {
                UpdateAimLookIKAdditionalAngles();
                // These timers only run while aiming, using scaled time.
                _hipFireTimer -= Time.deltaTime;
                _blindAimTimer -= Time.deltaTime;
                AimType _aimType = _RWeaponPropholder.CurrentAimType;
                WeaponManagerController _wmc = _WeaponMan.controller;
                // Drops the aim as soon as the controller forbids aiming in general or the current
                // aim type.
                if (_wmc.canAimWeapon == false ||
                    _aimType == AimType.SIGHT && _wmc.CanSightAim == false ||
                    _aimType == AimType.BLINDUP && _wmc.CanBlindAimUp == false ||
                    _aimType == AimType.HIPFIRE && _wmc.CanHipFireAim == false)
                {
                    _WeaponMan.SendCommandToCurrentActiveGearNDriver(new GearCommandUnAimWeapon());
                }
            }

            // Aim pose follows the props' own IsAiming flag, which is read separately from this
            // driver's IsAiming.
            if (_RWeaponPropholder.IsAiming == true)
            {
                SetAimPosRot();
            }

            // Base update runs after this driver's aim and unaim decisions for the frame.
            base.Update();
        }

        /// <remarks> Для избежание эффекта "трясущегося пистолета", LookIKController,  проверяющий точку цели, получает позицию с небольшим запазданием </remarks>
        public void LateUpdate()
        {
            // Recomputes the aim point every frame after movement and camera updates.
            UpdateFireToPosition();

            // Example: at 60 fps about 60 frames pass between checks; the timer restarts at 0
            // rather than keeping the overshoot.
            if (firendCheckTimer < 1) {
                firendCheckTimer += Time.unscaledDeltaTime;
            } else {
                FirendCheck();
                firendCheckTimer = 0;
            }
        }

        #endregion /Методы Unity

        #region Public Methods

        /// <see cref="GearCommandReceiver.CanProcessCommand(GearCommandPullOutWeapon)"/>
        public override bool CanProcessCommand(GearCommandPullOutWeapon command)
        {
            // Pull-out depends only on the controller flag.
            return _WeaponMan.controller.canPullOutWeapon;
        }

        /// <see cref="GearCommandReceiver.ProcessCommand(GearCommandPullOutWeapon)"/>
        public override void ProcessCommand(GearCommandPullOutWeapon command)
        {
            base.ProcessCommand(command);

            if (camMan)
            {
                // Creates a new idle controller, stores it in curCamController and pushes it with
                // weaponOverridePriority under overrideID_1; Holster releases the same id.
                camMan.OverrideController(overrideID_1, GameManager.weaponOverridePriority, curCamController=camMan.CreateController(CameraMode.THIRDPERSON, _RWeaponPropholder.PlayerCamPropsIDIdle), 0f);
            }

            // Light and Selector are bound only while the weapon is out; the holster handler
            // removes them.
            userInput.ListenButton(DefinedControls.Light, LightKeyDown, ButtonListenType.Down, 0);
            userInput.ListenButton(DefinedControls.Light, LightKeyDownUp, ButtonListenType.Unpress, 0);
            userInput.ListenButton(DefinedControls.Selector, FireMode, ButtonListenType.Down, 0);
            plThrManager.gearSwtich.Active(true);
            GameManager.WeaponSound(1);
        }

        /// <see cref="GearCommandReceiver.CanProcessCommand(GearCommandAimWeapon)"/>
        public override bool CanProcessCommand(GearCommandAimWeapon command)
        {
            // Any aim type is refused when the controller is missing or canAimWeapon is false;
            // unknown types fall through to false.
            WeaponManagerController _wmc = _WeaponMan.controller;
            if (_wmc != null && _wmc.canAimWeapon)
            {
                switch (command.AimType)
                {
                    case AimType.HIPFIRE:
                        return _wmc.CanHipFireAim;
                    case AimType.SIGHT:
                        return _wmc.CanSightAim;
                    case AimType.BLINDUP:
                        return _wmc.CanBlindAimUp;
                }
            }
            return false;
        }

        /// <see cref="GearCommandReceiver.ProcessCommand(GearCommandHolsterWeapon)"/>
        public override void ProcessCommand(GearCommandHolsterWeapon command)
        {
            base.ProcessCommand(command);

            if (camMan)
            {
                // Releases the camera override pushed on pull-out.
                camMan.ReleaseController(overrideID_1, 0f);
            }

            userInput.CancelListenButton(DefinedControls.Light, LightKeyDown, ButtonListenType.Down, 0);
            userInput.CancelListenButton(DefinedControls.Light, LightKeyDownUp, ButtonListenType.Unpress, 0);
            userInput.CancelListenButton(DefinedControls.Selector, FireMode, ButtonListenType.Down, 0);
            plThrManager.gearSwtich.DisActive();
            GameManager.WeaponSound(2);
        }

        /// <see cref="GearCommandReceiver.ProcessCommand(GearCommandAimWeapon)"/>
        public override void ProcessCommand(GearCommandAimWeapon command)
        {
            // Read before base.ProcessCommand so it reflects the state before this aim command.
            bool wasAiming = IsAiming;
            var camProp = idleCamP;
            base.ProcessCommand(command);
            if (command.AimType == AimType.HIPFIRE)
            {
                camProp = idleCamP;
            }
            else if (command.AimType == AimType.SIGHT)
            {
                // Sight aiming turns cover on; the scope receives the sight flag set by SightAim.
                if (coverController != null) coverController.CanCover = true;
                ssScope.EnableSight(_RWeaponPropholder, sight);
                camProp = sightCamP;
            }
            else if (command.AimType == AimType.BLINDUP)
            {
                camProp = blindUpCamP;
            }
            // Applies the chosen props to the controller last created on pull-out; hip-fire keeps
            // the idle props.
            curCamController.ThirdPersonController.Cam_Props = camProp;
            // Every aim starts fresh timers, delaying unaim on Fire1 release.
            ResetHipfireTimer();
            ResetBlindAimTimer();

            // Fire is bound only on the first aim; switching from hip-fire to sight while aiming
            // keeps the binding already in place.
            if (!wasAiming)
            {
                // Single-press mode binds Fire to button-down with fire speed ignored; held mode
                // binds it to Press and respects fire speed.
                if (seim)
                {
                    userInput.CancelListenButton(DefinedControls.Fire1, Fire, ButtonListenType.Press, 0);
                    userInput.ListenButton(DefinedControls.Fire1, Fire, ButtonListenType.Down, 0);
                    _ignoreFireSpeed = true;
                }
                else
                {
                    userInput.CancelListenButton(DefinedControls.Fire1, Fire, ButtonListenType.Down, 0);
                    userInput.ListenButton(DefinedControls.Fire1, Fire, ButtonListenType.Press, 0);
                    _ignoreFireSpeed = false;
                }

            }
        }

        /// <see cref="GearCommandReceiver.ProcessCommand(GearCommandUnAimWeapon)"/>
        public override void ProcessCommand(GearCommandUnAimWeapon command)
        {
            // Resets scope, sight flag and camera props so the next aim starts from idle.
            base.ProcessCommand(command);
            if (ssScope)
            {
                ssScope.DisableSight(false);
            }
            sight = false;   

            if (curCamController != null)
            {
                curCamController.ThirdPersonController.Cam_Props = idleCamP;
            }

            // Only the binding matching seim is removed; FireMode keeps the two in step while
            // aiming, so it is the one that was added.
            if (seim)
            {
                userInput.CancelListenButton(DefinedControls.Fire1, Fire, ButtonListenType.Down, 0);
            }
            else
            {
                userInput.CancelListenButton(DefinedControls.Fire1, Fire, ButtonListenType.Press, 0);
            }
        }

        /// <see cref="GearCommandReceiver.ProcessCommand(GearCommandFireWeapon)"/>      
        public override void ProcessCommand(GearCommandFireWeapon command)
        {
            base.ProcessCommand(command);
            // Each shot restarts both timers, so a hip-fire aim lasts at least a random delay past
            // the last shot before Fire1 release can drop it.
            ResetHipfireTimer();
            ResetBlindAimTimer();
        }

        #endregion /Public Methods

        #region Частные методы

        /// <summary>
        /// Finds tryFireToPosition, points the look IK at it and draws the laser; nothing happens
        /// without a camera manager and a real camera transform.
        /// </summary>
        private void UpdateFireToPosition()
        {
            if (camMan != null && camMan.ThirdPersonRealCamTransform!=null)
            {
                Vector3 _camForwardDir = camMan.ThirdPersonRealCamTransform.forward;
                Vector3 _sp = _RWeaponPropholder.projectileSpawnPoint.forward;
                // Third-person view: the ray starts at the camera; first-person view uses the
                // muzzle ray in the else branch.
                if (!camMan.thirdPersonCam.fps)
                {
                    // Ray up to 1200 units along the camera forward against the bullet mask; on a
                    // miss the point sits noHitZ along that forward.
                    if (Physics.Raycast(camMan.ThirdPersonRealCamTransform.position, _camForwardDir, out RaycastHit cameraHit, 1200f, AgentWeaponProps.RWeaponProps.RayCBulletMask)) //Если в прямой видимости цели.
                    {
                        tryFireToPosition = cameraHit.point;
                    }
                    else
                    {
                        tryFireToPosition = camMan.ThirdPersonRealCamTransform.position + (_camForwardDir * noHitZ);
                    }

                    if (_lookIKLookAtTransform != null)
                        _lookIKLookAtTransform.position = tryFireToPosition;

                    //Для лазера
                    if (laserOn)
                    {
                        LineRenderer laser = _RWeaponPropholder._laserRender;
                        if (laser)
                        {
                            List<Vector3> positions = new List<Vector3>();
                            Vector3 hit;
                            if (IsAiming)
                            {
                                // The laser aims along 0.8 × camera forward + 0.2 × muzzle
                                // forward: with forward (0,0,1) and muzzle (1,0,0) the ray runs
                                // along (0.2,0,0.8), which is not normalised, so the miss point
                                // lies about 0.82 × noHitZ away.
                                if (Physics.Raycast(camMan.ThirdPersonRealCamTransform.position, _camForwardDir - (_camForwardDir - _sp) * 0.2f, out RaycastHit cameraHit2, 1200f, AgentWeaponProps.RWeaponProps.RayCBulletMask)) //Если в прямой видимости цели.
                                {
                                    hit = cameraHit2.point;
                                }
                                else
                                {
                                    hit = camMan.ThirdPersonRealCamTransform.position + ((_camForwardDir - (_camForwardDir - _sp) * 0.2f) * noHitZ);
                                }
                                // Blind-up aiming puts the laser on the camera aim point instead
                                // of the blended ray.
                                if (_RWeaponPropholder.CurrentAimType == AimType.BLINDUP)
                                {
                                    hit = tryFireToPosition;
                                }
                            }
                            else
                            {
                                // Not aiming: the ray starts at the camera but follows the muzzle
                                // direction.
                                if (Physics.Raycast(camMan.ThirdPersonRealCamTransform.position, _RWeaponPropholder.projectileSpawnPoint.forward, out RaycastHit cameraHit2, 1200f, AgentWeaponProps.RWeaponProps.RayCBulletMask)) //Если в прямой видимости цели.
                                {
                                    hit = cameraHit2.point;
                                }
                                else
                                {
                                    hit = camMan.ThirdPersonRealCamTransform.position + (_RWeaponPropholder.projectileSpawnPoint.forward * noHitZ);
                                }
                            }

                            // The line has two points, the hit point first and the laser origin
                            // second; UpdateLaserHit receives the same hit.
                            positions.Add(hit);
                            positions.Add(_RWeaponPropholder._laserRender.transform.position);
                            _RWeaponPropholder.UpdateLaserHit(hit);

                            laser.positionCount = positions.Count;
                            for (int i = 0; i < laser.positionCount; i++)
                            {
                                laser.SetPosition(i, positions[i]);
                            }
                        }
                    }
                }
                else
                {
                    // First-person view: aim point comes from a ray out of the muzzle along its
                    // forward.
                    if (Physics.Raycast(_RWeaponPropholder.projectileSpawnPoint.position, _sp, out RaycastHit cameraHit2, 1200f, AgentWeaponProps.RWeaponProps.RayCBulletMask)) //Если в прямой видимости цели.
                    {
                        tryFireToPosition = cameraHit2.point;
                    }
                    else
                    {
                        tryFireToPosition = _RWeaponPropholder.projectileSpawnPoint.position + (_sp * noHitZ);
                    }

                    // Head look still follows the camera, at noHitZ along its forward, not the
                    // muzzle hit.
                    if (_lookIKLookAtTransform != null)
                        _lookIKLookAtTransform.position = camMan.ThirdPersonRealCamTransform.position + (_camForwardDir * noHitZ);

                    //Для лазера
                    if (laserOn)
                    {
                        LineRenderer laser = _RWeaponPropholder._laserRender;
                        if (laser)
                        {
                            _RWeaponPropholder.UpdateLaserHit(tryFireToPosition);

                            List<Vector3> positions = new List<Vector3>();
                            positions.Add(tryFireToPosition);
                            positions.Add(_RWeaponPropholder._laserRender.transform.position);
                            laser.positionCount = positions.Count;
                            for (int i = 0; i < laser.positionCount; i++)
                            {
                                laser.SetPosition(i, positions[i]);
                            }
                        }
                    }

                }
            }
        }

        /// <summary>
        /// Casts up to 100 units from the muzzle toward the aim point and sorts hits by distance,
        /// because RaycastAll returns them unordered.
        /// </summary>
        void FirendCheck()
        {
            if (!health) {
                health = PlWeaponMan.GetComponent<AgentHealth>();
            }
            var _hits = Physics.RaycastAll(_RWeaponPropholder.projectileSpawnPoint.position,(tryFireToPosition - _RWeaponPropholder.projectileSpawnPoint.position).normalized, 100f, AgentWeaponProps.RWeaponProps.RayCBulletMask).OrderBy(h => h.distance).ToArray();
            if (_hits.Length>0)
            {
                for (int i = 0; i < _hits.Length; i++)
                {
                    RaycastHit item=_hits[i];
                    var _rcmr = item.collider.GetComponent<DamageReceiver>();
                    if (_rcmr)
                    {
                        // Only the nearest hit with a DamageReceiver is judged; if Iff returns
                        // false for the two factions the no-hit tip is set to 1, and any farther
                        // receiver is ignored.
                        if (!GameManager.Iff(health.faction, _rcmr._agentHealth.faction, true))
                        {
                            GenSingleton<MainUI>.Instance._nohitTip = 1f;
                        }
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Crouch event handler: lowers the camera by additionalCameraYOnCrouch while crouching and
        /// restores it on standing.
        /// </summary>
        protected void OnCrouchOrStand(bool _isCrouching)
        {
            if (camMan != null && curCamController != null)
            {
                if (_isCrouching == true)
                {
                    curCamController.ThirdPersonController.AdditionalY = additionalCameraYOnCrouch;
                }
                else
                {
                    curCamController.ThirdPersonController.AdditionalY = 0f;
                }

                // Self-assignment sends the current props through the Cam_Props setter again, the
                // only way it can take effect here.
                curCamController.ThirdPersonController.Cam_Props = curCamController.ThirdPersonController.Cam_Props;
            }
        }

        private void ResetHipfireTimer()
        {
            // Float Random.Range includes both ends, so with HipFireAutoUnAimTime (0.5, 1.5) the
            // timer gets a value from 0.5 to 1.5 seconds.
            _hipFireTimer = UnityEngine.Random.Range(PlWeaponMan.HipFireAutoUnAimTime.x, PlWeaponMan.HipFireAutoUnAimTime.y);
        }

        private void ResetBlindAimTimer()
        {
            // Same as ResetHipfireTimer, using BlindAutoUnAimTime.
            _blindAimTimer = UnityEngine.Random.Range(PlWeaponMan.BlindAutoUnAimTime.x, PlWeaponMan.BlindAutoUnAimTime.y);
        }

        #endregion /Частные методы

        #region Интерфейсные реализации и переопределения
        public override void OnCancelReload()
        {
            // After a cancelled reload the clip may be unchanged or partly filled, so the HUD is
            // refreshed from the props.
            base.OnCancelReload();

            if (PlWeaponMan.InGameHud)
            {
                PlWeaponMan.InGameHud.SetProjectileCount(_RWeaponPropholder.CurClipProjectileCount, _RWeaponPropholder.ClipMaxProjectileCount,
                PlWeaponMan.ItemTab.GetItemCount(_RWeaponPropholder.CurrentProjectileID));
                PlWeaponMan.InGameHud.SetProjectileImage(_RWeaponPropholder.ProjectileHud);
                PlWeaponMan.InGameHud.SetProjectileName(_RWeaponPropholder.ProjectileName);
            }
        }

        public void OnDead()
        {          
            // Puts the camera back on idle props on death.
            curCamController.ThirdPersonController.Cam_Props = idleCamP;
        }

        /// <see cref="GearDriverAction.Attacher()"/>    
        public override void Attacher()
        {
            // Holstering moves the weapon's back-point slot to its holstered state.
            base.Attacher();
            PlWeaponMan.weaponBackPoint.WeaponHolst(_RWeaponPropholder.isSecondary);
        }

        /// <see cref="GearDriverAction.Detacher(bool, Transform)"/>   
        public override void Detacher(bool enableComponents, Transform setParent = null)
        {
            base.Detacher(enableComponents, setParent);
            // Pull-out detaches the weapon from the back-point slot chosen by isSecondary.
            PlWeaponMan.weaponBackPoint.WeaponPullOut(_RWeaponPropholder.isSecondary);
        }

        public override void CurrentUserReloadingReloadDone01()
        {
            // Refreshes the HUD once the base reload has updated the clip count.
            base.CurrentUserReloadingReloadDone01();

            if (PlWeaponMan.InGameHud)
            {
                PlWeaponMan.InGameHud.SetProjectileCount(_RWeaponPropholder.CurClipProjectileCount, _RWeaponPropholder.ClipMaxProjectileCount,
                PlWeaponMan.ItemTab.GetItemCount(_RWeaponPropholder.CurrentProjectileID));
                PlWeaponMan.InGameHud.SetProjectileImage(_RWeaponPropholder.ProjectileHud);
                PlWeaponMan.InGameHud.SetProjectileName(_RWeaponPropholder.ProjectileName);
            }
        }
       
        #endregion  Интерфейсные реализации и переопределения
    }
}
