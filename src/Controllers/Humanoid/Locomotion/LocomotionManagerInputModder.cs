/*
 * Turns player input into orders for a LocomotionManager. Before each manager update it picks
 * walk, run or sprint from the walk/run toggle, the sprint key and the energy in GroundedManager.
 * It also supplies move directions relative to the move reference through the manager's direction
 * event. Buttons bound in Start trigger kick, crouch toggle and jump. While sprinting it pushes an
 * aim-disabled controller onto the WeaponManager under its own key and releases it when sprint is
 * let go; it also registers console commands for the speed and jump multipliers and infinite
 * energy.
 */
using Assets.IntenseTPS.Scripts.Common;
using Assets.IntenseTPS.Scripts.Controllers.Humanoid.Cover;
using Assets.IntenseTPS.Scripts.Controllers.Humanoid.Gear.Weapon;
using Assets.IntenseTPS.Scripts.Controls;
using UnityEngine;

namespace Assets.IntenseTPS.Scripts.Controllers.Humanoid.Locomotion
{
    //Manipulates LocomotionManager.
    public class LocomotionManagerInputModder : LayeredManagerBaseHaveSmbUpdaterModder<LocomotionManager, LocomotionController>
    {
        private bool walking;
        private UserInput userInput;
        /// <summary>
        /// Set when sprint runs out of energy, and keeps sprint blocked until energy recovers past
        /// a margin.
        /// </summary>
        private bool energyOut;      
        private bool startedWalking;
        private float timer;
        /// <summary>
        /// Key under which the sprint-time weapon override is registered, and later checked and
        /// released.
        /// </summary>
        private readonly static string _overrideKey = "LocomotionInputModder";
        private WeaponManager weaponMan;
        private WeaponManagerController weaponController;
        private GroundedManager groundedManager;
        private Transform moveReference;
        private CoverManagerInputModder coverInput;
        /// <summary>
        /// Optional; when assigned, Awake makes the manager turn toward it while moving.
        /// </summary>
        [SerializeField] private Transform turnToTransformIfDefaultTurnedMovement;
        void Awake()
        {
            moveReference = PlayerSlot.Instance.moveRefer;
            StartUp(GetComponent<LocomotionManager>());
            this.Manager.OnBeforeUpdate += this.OnBeforeUpdate;
            coverInput = GetComponent<CoverManagerInputModder>();
            // Copies the manager's starting speed type, so the walk/run toggle begins in the
            // matching state.
            walking = startedWalking = Manager.TryMoveSpeedType == LocomSpeedType.Walk;

            //Set default turn to reference only if assigned by inspector so that we want to use it.
            if (turnToTransformIfDefaultTurnedMovement)
            {
                Manager.controller.TurnToTransform = turnToTransformIfDefaultTurnedMovement;
                Manager.controller.TurnedMovement = true;
            }
            if (moveReference == null)
            {
                Debug.Log("Move reference not found.");
            }
            Manager.OnGetWorldMoveDirections += GetWorldMoveDirs;
            // Console commands routed to SetSpeed, SetJump and MaxEnergy.
            IngameDebugConsole.DebugLogConsole.AddCommand<float>("speed", "改变移动的速度，1为正常，格式：speed(空格)移动速度倍数", SetSpeed);
            IngameDebugConsole.DebugLogConsole.AddCommand<float>("jump", "改变跳跃时的力度，1为正常，格式：jump(空格)跳跃力度倍数", SetJump);
            IngameDebugConsole.DebugLogConsole.AddCommand<bool>("energy", "无限体力模式，1开启，0取消", MaxEnergy);
        }
        void Start()
        {
            groundedManager = Manager.groundedManager;
            weaponMan = GetComponent<WeaponManager>();
            userInput = GetComponent<UserInput>();
            userInput.ListenButton(DefinedControls.Fire1, EnableKick, ButtonListenType.Down);
            userInput.ListenButton(DefinedControls.Crouch, SwitchCrouchStand, ButtonListenType.Down);
            userInput.ListenButton(DefinedControls.Jump, EnableJump, ButtonListenType.Down);

            if (weaponMan)
            {
                // A separate controller with aiming disabled, pushed onto the WeaponManager only
                // while sprinting.
                weaponController = weaponMan.CreateController(null);
            }

            if (weaponController != null)
            {
                weaponController.CanSightAim = false;
                weaponController.CanHipFireAim = false;
            }
        }
        void OnBeforeUpdate()
        {
            // On the frame the toggle is pressed the speed type is not rewritten, so the change
            // shows from the next frame.
            if (Input.GetKeyDown(DefinedControls.WalkRun))
            {
                startedWalking = !startedWalking;
            }
            else
            {
                Manager.TryMoveSpeedType = startedWalking ? LocomSpeedType.Walk : LocomSpeedType.Run;
            }            


            // Sprint uses hysteresis. Below minrunEnergy it stops and plays the out-of-energy
            // sound once, then stays blocked until energy exceeds minrunEnergy plus three seconds
            // of runEnergyPerSec, for example 10 + 5 × 3 = 25. Each early return keeps the walk or
            // run type set above.
            if (Input.GetKey(DefinedControls.Sprint))
            {
                if (groundedManager.curEnergy < groundedManager.minrunEnergy && !energyOut)
                {
                    energyOut = true;
                    Instantiate(Manager.sprintOverSound, gameObject.transform, false);
                    return;
                }
                else if (groundedManager.curEnergy < groundedManager.minrunEnergy + groundedManager.runEnergyPerSec * 3 && energyOut)
                {
                    return;
                }
                else if(energyOut)
                {
                    energyOut = false;
                }
                // Sprinting always starts from standing.
                if (Manager.IsCrouching)
                {
                    SwitchCrouchStand();
                }           
                // The override is pushed only once per sprint, because later frames find it
                // already registered under the key.
                if (weaponMan && !weaponMan.IsOverridenWithKey(_overrideKey))
                {
                    coverInput.inRun = true;
                    if (weaponMan && weaponController != null)
                    {
                        weaponMan.OverrideController(_overrideKey, GameManager.locomOverridePriority, weaponController);
                    }
                }
                Manager.TryMoveSpeedType = LocomSpeedType.Sprint;
            }
            else
            {
                // Letting go of sprint gives the weapon manager back its own controller and clears
                // the cover run flag.
                if (weaponMan && weaponMan.IsOverridenWithKey(_overrideKey))
                {
                    weaponMan.ReleaseController(_overrideKey);
                    coverInput.inRun = false;
                    
                }
            }
        }
        /// <summary>
        /// Clamps the console value to 0.2 to 8 before storing it, so 10 becomes 8 and 0.1 becomes
        /// 0.2.
        /// </summary>
        private void SetSpeed(float _speed)
        {
            #region speed limit
            float speed = _speed;
            if (_speed > 8f)
            {
                speed = 8f;
            }
            else if(_speed < 0.2f)
            {
                speed = 0.2f;
            }
            #endregion
            this.Manager.speedMuit = speed;
            Debug.Log('速' + "度设定为" + speed + "倍");
        }
        /// <summary>
        /// Applies the same 0.2 to 8 clamp as SetSpeed, here to the jump multiplier.
        /// </summary>
        private void SetJump(float _jspeed)
        {
            #region speed limit
            float _speed = _jspeed;
            if (_jspeed > 8f)
            {
                _speed = 8f;
            }
            else if (_jspeed < 0.2f)
            {
                _speed = 0.2f;
            }
            #endregion
            this.groundedManager.jumpMuit = _speed;
            Debug.Log("跳跃力度设定为" + _speed + "倍");
        }
        private void MaxEnergy(bool _on)
        {
            this.groundedManager.infiniteEnergy = _on;
            if (_on)
            {
                
                Debug.Log("无限体力启动");
            }
            else
            {
                Debug.Log("");
            }
        }
        /// <summary>
        /// Rotates stick input by the move reference's heading, ignoring its pitch. For example,
        /// with the reference facing +X, full forward input gives (1, 0, 0). The first output keeps
        /// the analog magnitude; the second is unit length, or zero when there is no input.
        /// </summary>
        void GetWorldMoveDirs(out Vector3 _worldMoveDir, out Vector3 _worldMoveDirRaw)
        {
            Vector3 rawHV = new Vector3(userInput.Horizontal, 0, userInput.Vertical);
            Vector3 forwardDir = moveReference ? moveReference.forward : Vector3.forward;
            forwardDir.y = 0;
            Quaternion dirtPointerRotDif = Quaternion.FromToRotation(Vector3.forward, forwardDir);
            _worldMoveDir = dirtPointerRotDif * rawHV;
            _worldMoveDirRaw = _worldMoveDir.normalized;
        }
        private void EnableKick()
        {
            if (Manager.controller.CanMove)
            {
                groundedManager.Kick();
            }
        }
        private void SwitchCrouchStand()
        {
            Manager.IsCrouching = !Manager.IsCrouching;
        }
        private void EnableJump()
        {
            // A jump needs movement allowed and an Rb_H_Magnitude of at least 0.4.
            if (!Manager.controller.CanMove || Manager.Rb_H_Magnitude < 0.4f) return;
            if (groundedManager.Jump())
            {
                // Crouch is cleared only when groundedManager reports that the jump started.
                Manager.IsCrouching = false;
            }
        }

        protected override void OnAgentDead()
        {
            // Destroying the component triggers OnDestroy, which removes the manager events and
            // button listeners.
            Destroy(this);
        }

        private void OnDestroy()
        {
            // Without a manager, both the event unhooking and the button cancels are skipped.
            if (!Manager) 
            {
                return;
            }
            Manager.OnGetWorldMoveDirections -= GetWorldMoveDirs;
            Manager.OnBeforeUpdate -= OnBeforeUpdate;
            userInput.CancelListenButton(DefinedControls.Fire1, EnableKick, ButtonListenType.Down);
            userInput.CancelListenButton(DefinedControls.Crouch, SwitchCrouchStand, ButtonListenType.Down);
            userInput.CancelListenButton(DefinedControls.Jump, EnableJump, ButtonListenType.Down);
        }
    }
}
