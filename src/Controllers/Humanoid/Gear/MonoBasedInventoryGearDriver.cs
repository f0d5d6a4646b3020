using Assets.IntenseTPS.Scripts.Common;
using System;
using UnityEngine;

namespace Assets.IntenseTPS.Scripts.Controllers.Humanoid.Gear {
    /// <summary>
    /// Classes of this type drive the gears of class inherited from "MonoBasedInventoryGear" and raise "OnStoppedUsingOnCannotStopQuick"
    /// once they stopped using a gear that could not be stopped quickly.
    /// </summary>
    public abstract class MonoBasedInventoryGearDriver : MonoBehaviour, IGearDriver, IGearCommandHandler {


        /// <summary>
        /// Invoked when the driver has stopped using its gear after it could not stop quickly.
        /// </summary>
        public Action OnStoppedUsingOnCannotStopQuick { get; set; }

        /// <summary>
        /// Returns whether the gear can be stopped quickly so another gear can kick in.
        /// </summary>
        /// <returns></returns>
        public abstract bool CanStopUsingQuickForAnotherGearToKickIn();

        /// <summary>
        /// Any eventual driver that allows for stopping using must sign off control via the <see cref="OnStoppedUsingOnCannotStopQuick"/> event.
        /// </summary>
        public abstract void StopQuickOrStartStoppingUsing();

        /// <summary>
        /// Overwrittable functions for extra logic to process commands in derived types.
        /// </summary>
        /// <param name="_command"></param>
        public virtual void OnBeforeProcessCommand(IGearCommand _command) { }

        #region Additional interface gear implementation

        /// <summary>
        /// Overridable functions to be able to execute special logic once an agent's gear is removed.
        /// </summary>
        public virtual void OnRemoveLastActiveGear() { }
        #endregion
    }
}
