using UnityEngine;

namespace Assets.IntenseTPS.Scripts.Controllers.Humanoid.Gear {
    /// <summary>
    /// Gear manager whose gears are inventory items cloned as MonoBehaviours, owned by this manager's GameObject.
    /// Commands go to the active gear first, then to its driver, and only when both can process them.
    /// </summary>
    public abstract class LayeredMonoBasedInventoryGearManagerWithSmbUpdater<T_Ctrl, T_Gear, T_GearDriver> : LayeredGearManagerWithSmbUpdater<T_Ctrl, T_Gear, GameObject, T_GearDriver>
        where T_Ctrl : class where T_Gear : MonoBasedInventoryGear where T_GearDriver : MonoBasedInventoryGearDriver {

        /// <summary>
        /// False when there is no active gear or driver, or when either of them refuses the command.
        /// </summary>
        public bool CanGearNDriverProcessCommand(IGearCommand _command) {
            if (!CurrentActiveGear || !CurrentActiveGearsDriver) {
                return false;
            }
            return _command.DispatchToCanProcessCommand(CurrentActiveGear) && _command.DispatchToCanProcessCommand(CurrentActiveGearsDriver);
        }

        public void SendCommandToCurrentActiveGearNDriver(IGearCommand _command) {
            if (!CanGearNDriverProcessCommand(_command)) {
                return;
            }
            CurrentActiveGearsDriver.OnBeforeProcessCommand(_command);
            _command.DispatchToProcessCommand(CurrentActiveGear);
            _command.DispatchToProcessCommand(CurrentActiveGearsDriver);
        }
    }
}
