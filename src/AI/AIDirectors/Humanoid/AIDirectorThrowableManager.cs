/*
 * AI-side throwable manager that works like the weapon manager, but for thrown gear. Awake starts
 * the base manager, Start adds the configured throwable, and only SlingThrowable prefabs are set
 * up, with an AI sling driver. OnStart records the active throwable's type in the world state, and
 * both action hooks forward a throwable command from the blackboard to the active gear. The brain
 * stored by InitAIMono is read by those hooks, so it must be set before they run.
 */
using Assets.IntenseTPS.Scripts.AI.AIBbDatas;
using Assets.IntenseTPS.Scripts.Common;
using Assets.IntenseTPS.Scripts.Controllers.Humanoid.Gear.Throwable;
using Assets.IntenseTPS.Scripts.Controllers.Humanoid.Gear.Throwable.SlingThrowables;
using Assets.IntenseTPS.Scripts.Inventory;
using UnityEngine;

namespace Assets.IntenseTPS.Scripts.AI.AIDirectors.Humanoid
{
    public class AIDirectorThrowableManager : ThrowableManager, IAIDirector
    {
        [SerializeField]
        private string throwableID;

        public AIBrain ai { get; private set; }

        protected override void Awake()
        {
            base.Awake();
            StartUp(new ThrowableManagerController(), gameObject, GetComponent<Animator>());
        }

        void Start()
        {
            if (throwableID != "")
                AddGear(throwableID + "-1");
        }

        public void InitAIMono(AIBrain ai)
        {
            this.ai = ai;
        }

        protected override void GetGearCloneOwnerSet(string _gearID, out ThrowableBase _gear, out ThrowableDriver _gearDriver)
        {
            _gear = null;
            _gearDriver = null;

            // Only the item ID part of the split gear ID is used here, and a missing prefab leaves
            // both outputs null.
            MainUI.GetItemIDFormGunID(_gearID, out int itemID, out string _);
            InventoryItem gearPrefab = ItemPrefabDictionary.GetItemFromDictionary(itemID);
            if (!gearPrefab)
                return;

            GameObject gearSpawned = Object.Instantiate(gearPrefab.gameObject);

            if (gearSpawned.TryGetComponent(out SlingThrowable sling))
            {
                _gear = gearSpawned.GetComponent<SlingThrowable>();
                _gear.SetOwner(this.GearOwner);
                _gearDriver = gearSpawned.AddComponent<AIShooterSlingThrowableDriver>();
            }
        }

        public void OnStart(AIBrain ai)
        {
            // Without an active gear the haveThrowableType key is left as it was.
            if (CurrentActiveGear)
                ai.WorldState.SetKey(AIWorldKeys.haveThrowableType, CurrentActiveGear.ThrowableType);
        }

        #region Actions

        public void OnActionActivated()
        {
            GetNSendThrowableCommand();
        }

        public void OnUpdate()
        {
            GetNSendThrowableCommand();
        }

        private void GetNSendThrowableCommand()
        {
            AIBbDataThrowableCommand aIbdThrowableCommand = ai.Blackboard.GetBBData<AIBbDataThrowableCommand>();
            // As with weapon commands, only the entry GetBBData returns is sent, and every entry
            // of this type is cleared afterwards.
            if (aIbdThrowableCommand != null)
                this.SendCommandToCurrentActiveGearNDriver(aIbdThrowableCommand.Command);
            ai.Blackboard.RemoveAllItemsOfType<AIBbDataThrowableCommand>();
        }

        public void OnActionExit()
        {
        }

        public virtual bool HasStateFinished()
        {
            if (CurrentActiveGearsDriver == null)
                return true;

            return CurrentActiveGearsDriver.LastCommandFinished();
        }

        public virtual bool IsInterruptable()
        {
            if (!CurrentActiveGearsDriver)
                return true;

            return CurrentActiveGearsDriver.LastCommandFinished();
        }
        #endregion

        protected override void OnAgentDead()
        {
            // The base death handling runs only while this component is enabled; the IAIDirector
            // death call below does nothing.
            if (enabled)
                base.OnAgentDead();
        }

        void IAIDirector.OnAgentDead()
        {
        }
    }
}
