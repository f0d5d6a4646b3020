/*
 * AI-side weapon manager that links a planner brain to weapon gear. Awake starts the base manager
 * and may add a gear by its configured ID, which is cloned through GetGearCloneOwnerSet. OnStart
 * seeds the haveWeapon and weaponLoaded keys. When an action starts or updates, a weapon command
 * waiting on the blackboard is forwarded to the active gear and its driver, and the state counts
 * as finished once the driver's last command has finished. On death the agent may spawn a drop
 * with physics turned on. InitAIMono must run before the activation and update hooks, because they
 * read the brain it stores.
 */
using Assets.IntenseTPS.Scripts.AI.AIBbDatas;
using Assets.IntenseTPS.Scripts.AI.AIMemInfos;
using Assets.IntenseTPS.Scripts.Common;
using Assets.IntenseTPS.Scripts.Controllers.Humanoid.Gear.Weapon;
using Assets.IntenseTPS.Scripts.Controllers.Humanoid.Gear.Weapon.RangedWeapons;
using Assets.IntenseTPS.Scripts.Inventory;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.IntenseTPS.Scripts.AI.AIDirectors.Humanoid
{
    public class AIDirectorShooterWeaponManager : WeaponManager, IAIDirector
    {
        public bool loadInEnemyGenerator = true;
        [SerializeField]
        public float overrideFireSpeed = 4f;

        [Header("*****Character info*****")]
        public Sprite face;

        /// <summary>
        /// Returns characterNameE when GameManager.english is set, otherwise characterNameC.
        /// </summary>
        public string CharacterName
        {
            get
            {
                if (GameManager.english)
                {
                    return characterNameE;
                }
                else
                {
                    return characterNameC;
                }
            }
        }
        public string characterNameE;
        public string characterNameC;

        public int adaptiveCampaignId;

        [SerializeField, Space()]
        private string gunfullID;

        public int overrideAmmo;

        [SerializeField]
        private bool startWeaponPulled;

        [Space()]
        public int DorpItem;
        public OnDeadSwitchMaterial SwitchMaterial;
        public float DorpRate = 0.5f;
        private Quaternion dropRotation;

        public AIBrain ai { get; private set; }

        protected override void Awake()
        {
            base.Awake();
            StartUp(new WeaponManagerController(), gameObject, GetComponent<Animator>());

            if (gunfullID != "")
                AddGear(gunfullID);
        }

        public void InitAIMono(AIBrain ai)
        {
            this.ai = ai;
        }

        private void Start()
        {
        }

        public void OnStart(AIBrain ai)
        {
            ai.WorldState.SetKey(AIWorldKeys.haveWeapon, CurrentActiveGear != null);
            // weaponLoaded is set to true whatever the gear, while haveWeapon depends on whether a
            // gear is active.
            ai.WorldState.SetKey(AIWorldKeys.weaponLoaded, true);
        }

        #region Actions
        public void TryPullWeapon()
        {
            // The pull runs in a coroutine after a half-second delay, so weaponArmed is not yet
            // set when this returns.
            StartCoroutine(Pull());
        }

        public virtual void OnActionActivated()
        {
            GetNSendWeaponCommand();

            AIBbDataSelectedMemInfo<AIMemInfoEnemy> selectedEnemyInfo = ai.Blackboard.GetBBData<AIBbDataSelectedMemInfo<AIMemInfoEnemy>>();
            // Sends null enemy info when no enemy is selected on the blackboard.
            this.SendCommandToCurrentActiveGearNDriver(new GearCommandEnemyInfo(selectedEnemyInfo?.SelectedMemInfo));
        }

        public virtual void OnUpdate()
        {
            GetNSendWeaponCommand();
        }

        private void GetNSendWeaponCommand()
        {
            AIBbDataWeaponCommand aIbdWeaponCommand = ai.Blackboard.GetBBData<AIBbDataWeaponCommand>();
            // Only the entry GetBBData returns is sent. Removing every entry of this type
            // afterwards stops it from being sent again on the next update, and it also drops any
            // other entries posted in the same frame.
            if (aIbdWeaponCommand != null)
                this.SendCommandToCurrentActiveGearNDriver(aIbdWeaponCommand.Command);
            ai.Blackboard.RemoveAllItemsOfType<AIBbDataWeaponCommand>();
        }

        public virtual void OnActionExit()
        {
        }

        public virtual bool HasStateFinished()
        {
            // With no driver there is nothing to wait for, so the state counts as finished.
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

        protected override void GetGearCloneOwnerSet(string _gearID, out WeaponBase _gear, out WeaponDriver _gearDriver)
        {
            _gear = null;
            _gearDriver = null;

            // The gear ID is split into an inventory item ID, which finds the prefab, and a gun
            // ID, which is stored on the clone.
            MainUI.GetItemIDFormGunID(_gearID, out int itemID, out string gunID);
            InventoryItem gearPrefab = ItemPrefabDictionary.GetItemFromDictionary(itemID);
            // Both outputs stay null when the item is unknown.
            if (!gearPrefab)
                return;

            GameObject gearSpawned = UnityEngine.Object.Instantiate(gearPrefab.gameObject);

            // Only prefabs with a RangedWeapon are set up and given the AI ranged driver; for any
            // other prefab the instance is still created, but both outputs stay null.
            if (gearSpawned.TryGetComponent(out RangedWeapon rangedWeapon))
            {
                RangedWeapon instantiatedClone = gearSpawned.GetComponent<RangedWeapon>();
                instantiatedClone.GunID = gunID;
                instantiatedClone.SetInt(false);
                _gear = instantiatedClone;
                _gear.SetOwner(this.GearOwner);
                _gearDriver = gearSpawned.AddComponent<AIShooterRangedWeaponDriver>();
            }
        }

        private IEnumerator Pull()
        {
            yield return new WaitForSeconds(0.5f);

            if (CanGearNDriverProcessCommand(new GearCommandPullOutWeapon()))
            {
                this.SendCommandToCurrentActiveGearNDriver(new GearCommandPullOutWeapon());
                // weaponArmed is set only when the gear accepts the pull command; otherwise the
                // key keeps its old value.
                ai.WorldState.SetKey(AIWorldKeys.weaponArmed, true);
            }
        }

        #region IAIDirector

        void IAIDirector.OnAgentDead()
        {
            if (SwitchMaterial)
                SwitchMaterial.SwitchFace();

            // Drop roll: with DorpRate 0.5, a roll of 0.3 drops the item and a roll of 0.7 does
            // not; a DorpItem of 0 turns drops off.
            if (UnityEngine.Random.Range(0f, 1f) < DorpRate && DorpItem != 0)
            {
                var item = ItemPrefabDictionary.GetItemFromDictionary(DorpItem);
                if (!item) return;
                var go = item.gameObject;
                var dc = go.GetComponent<DropContainer>();
                // An item that has a DropContainer is dropped as its container prefab instead of
                // as the item itself.
                if (dc)
                {
                    SetComponent(UnityEngine.Object.Instantiate(dc.ContainerPrefab, this.gameObject.transform.position, dropRotation));
                }
                else
                {
                    SetComponent(UnityEngine.Object.Instantiate(go, this.gameObject.transform.position, dropRotation));
                }
            }
        }

        private void SetComponent(GameObject _go)
        {
            _go.AddComponent<Destroy>().destroyTime = GameManager.deadAgentDestroyTime;
            Collider col = _go.GetComponent<Collider>();
            Rigidbody rig = _go.GetComponent<Rigidbody>();
            // Turning the collider on and clearing isKinematic hands the drop to the physics
            // simulation, so it can move and collide.
            if (col)
            {
                col.enabled = true;
            }
            if (rig)
            {
                rig.isKinematic = false;
            }
        }

        #endregion
    }
}
