using Assets.IntenseTPS.Scripts.Common;
using System.Collections.Generic;
using UnityEngine;


namespace Assets.IntenseTPS.Scripts.Controllers.Humanoid.Gear {
    /// <summary>
    /// Manager that counts the gears an owner carries and keeps one of them as the "active gear" together with its driver.
    /// Switching to another gear waits until the current driver can stop using its gear.
    /// </summary>
    /// <typeparam name="T_Ctrl"></typeparam>
    /// <typeparam name="T_IGear"></typeparam>
    /// <typeparam name="T_GearOwner"></typeparam>
    /// <typeparam name="T_IGearDriver"></typeparam>
    public abstract class LayeredGearManagerWithSmbUpdater<T_Ctrl, T_IGear, T_GearOwner, T_IGearDriver> : LayeredManagerBaseHaveSmbUpdater<T_Ctrl> where T_Ctrl : class
        where T_IGear : IGear<T_GearOwner> where T_IGearDriver : IGearDriver {


        #region Constants

        #endregion



        #region Declarations



        #region enums and structs, public classes and delegates
        /// <summary>
        /// Holds the active gear and its driver.
        /// </summary>
        public class ActiveGearClass {
            public ActiveGearClass(T_IGear _gear, T_IGearDriver _driver) {
                _activeGear = _gear;
                _activeGearsDriver = _driver;
            }

            public T_IGear _activeGear { get; private set; }

            public T_IGearDriver _activeGearsDriver { get; private set; }
        }
        #endregion

        #region variables normal
        /// <summary>
        /// Number of carried gears per gear id.
        /// </summary>
        public Dictionary<string, int> gearCounts;

        [HideInInspector]
        public ActiveGearClass _curActiveGearClass;

        /// <summary>
        /// Raised when a gear becomes the active gear, and right before the last active gear is removed.
        /// </summary>
        public System.Action<T_IGear, T_IGearDriver> OnGearInstantiate, OnBeforeRemoveLastActiveGear;

        /// <summary>
        /// Creates the gear and its driver for the given gear id.
        /// </summary>
        protected abstract void GetGearCloneOwnerSet(string _gearID, out T_IGear _gear, out T_IGearDriver _gearDriver);
        #endregion

        #region public gettor/settors

        /// <summary>
        /// Public getter for the current active gear.
        /// </summary>
        public T_IGear CurrentActiveGear => _curActiveGearClass == null ? default(T_IGear) : _curActiveGearClass._activeGear;

        /// <summary>
        /// Public getter for the current active driver of the active gear.
        /// </summary>
        public T_IGearDriver CurrentActiveGearsDriver => _curActiveGearClass == null ? default(T_IGearDriver) : _curActiveGearClass._activeGearsDriver;
        #endregion

        #region private members

        /// <summary>
        /// Pending gear id and whether a gear is waiting to become active.
        /// </summary>
        protected string PendingGearID { get; private set; }

        public bool HasPendingGear { get; private set; }

        public T_GearOwner GearOwner { get; private set; }

        /// <summary>
        /// Initializes this class. The owner passes in itself as <see cref="GearOwner"/>.
        /// </summary>
        /// <param name="_controller"></param>
        /// <param name="_gearOwner"></param>
        protected void StartUp(T_Ctrl _controller, T_GearOwner _gearOwner, Animator _animator) {

            gearCounts = new Dictionary<string, int>();

            GearOwner = _gearOwner;

            StartUp(_controller, _animator);
        }

        #endregion
        #endregion

        #region MonoBehaviours
        #endregion

        #region Functions

        #region public functions


        #region add a gun
        //adds one gear of the given id; if there is no active gear yet, it becomes the active one.
        public virtual void AddGear(string _gearID) {
            if (gearCounts.ContainsKey(_gearID)) {
                gearCounts[_gearID]++;
            }
            else {
                gearCounts.Add(_gearID, 1);
            }

            if(CurrentActiveGear == null) {
                StartUsingGearAsCurrentActive(_gearID);
            }
        }
        //called when the last gear of the active gear's id is removed, before the active gear is cleared.
        protected virtual void OnRemoveLastActiveGear(T_IGear _gear) {
            return;
        }
        #endregion
        #region remove a gun


        public virtual void RemoveGear(string _gearID) {

            if (_gearID == "-1") return;
            if (!gearCounts.ContainsKey(_gearID)) {

                Debug.Log("You have tried to remove a gear that doesnt exist in the list.");
                return;
            }
            gearCounts[_gearID]--;
            if (gearCounts[_gearID] == 0) {

                MainUI.GetItemIDFormGunID(_gearID, out int itemID, out _);

                if (CurrentActiveGear != null) {

                    //let the current gear know it'll be removed so it can run its own custom logic.
                    if (CurrentActiveGear.GearID == itemID) {

                        CurrentActiveGear.OnBeforeCloneGearOwnerDelete();
                        CurrentActiveGearsDriver.StopQuickOrStartStoppingUsing();
                        //store this value before OnRemoveLastActiveGear, as the gear can change there.
                        bool canStopQuick = CurrentActiveGearsDriver.CanStopUsingQuickForAnotherGearToKickIn();

                        OnRemoveLastActiveGear(CurrentActiveGear);

                        CurrentActiveGear.OnRemoveLastActiveGear();
                        CurrentActiveGearsDriver.OnRemoveLastActiveGear();
                        //only call this right before _curActiveGearClass is set to null
                        if (null != OnBeforeRemoveLastActiveGear) OnBeforeRemoveLastActiveGear(CurrentActiveGear, CurrentActiveGearsDriver);


                        _curActiveGearClass = null;//no more gear as the user now has none of this particular gear.

                        if (!canStopQuick) {

                            Debug.Log("Unsafe remove! As the gear is being used and can't be stopped being used quickly...");
                            gearCounts.Remove(_gearID);
                            return;
                        }
                    }

                }

                gearCounts.Remove(_gearID);
            }
        }

        protected virtual void StartUsingGearAsCurrentActive(string _gearId, bool _setAsPendingIfCantQuickStopCurrent = true, bool _autoSetPendingAfterStoppingIfCantQuickStopCurrent = true) {

            T_IGear newGear = default(T_IGear);
            T_IGearDriver newGearsDriver = default(T_IGearDriver);

            var prevGear = CurrentActiveGear;

            if (CurrentActiveGear != null) {

                var driver = CurrentActiveGearsDriver;
                if (driver.CanStopUsingQuickForAnotherGearToKickIn()) {
                    GetGearCloneOwnerSet(_gearId, out newGear, out newGearsDriver);
                    driver.StopQuickOrStartStoppingUsing();
                }
                else if (_setAsPendingIfCantQuickStopCurrent) {
                    driver.StopQuickOrStartStoppingUsing();
                    PendingGearID = _gearId;
                    HasPendingGear = true;
                    if (_autoSetPendingAfterStoppingIfCantQuickStopCurrent) {
                        driver.OnStoppedUsingOnCannotStopQuick -= OnStoppedUsingOnCannotStopQuickSetPending;
                        driver.OnStoppedUsingOnCannotStopQuick += OnStoppedUsingOnCannotStopQuickSetPending;
                    }

                    //the new gear is set once the driver reports that it stopped using the current gear.
                    return;
                }
            }
            else {

                GetGearCloneOwnerSet(_gearId, out newGear, out newGearsDriver);
            }
            if (newGear == null || newGearsDriver == null) {

                Debug.Log("Can't get gear or driver clone. Active gear set attempt failed" + gameObject.name);
                return;
            }

            _curActiveGearClass = new ActiveGearClass(newGear, newGearsDriver);

            CurrentActiveGear.OnAfterCloneGearOwnerSet();

            OnChangeGear(prevGear, CurrentActiveGear);

            if (null != OnGearInstantiate) OnGearInstantiate(CurrentActiveGear, CurrentActiveGearsDriver);
        }
        //
        //meant to be overridden in derived classes; called when the active gear changes.
        protected virtual void OnChangeGear(T_IGear oldGear, T_IGear newGear){
        }
        //
        //makes the pending gear active once the driver has stopped using the previous gear.
        protected virtual void OnStoppedUsingOnCannotStopQuickSetPending(){
            if(!HasPendingGear) {
                return;
            }

            StartUsingGearAsCurrentActive(PendingGearID);
            HasPendingGear = false; //there is no longer a pending gear.
        }
        #endregion
        #endregion
        #endregion
    }
}
