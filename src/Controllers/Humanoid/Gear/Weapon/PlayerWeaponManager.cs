using Assets.IntenseTPS.Scripts.Common;
using Assets.IntenseTPS.Scripts.Controllers.Humanoid.Gear.Weapon.RangedWeapons;
using Assets.IntenseTPS.Scripts.Inventory;
using Assets.IntenseTPS.Scripts.Inventory.PlayerMenu.ItemMenuTab;
using Assets.IntenseTPS.Scripts.Level;
using Assets.IntenseTPS.Scripts.UI;
using UnityEngine;

namespace Assets.IntenseTPS.Scripts.Controllers.Humanoid.Gear.Weapon
{
    /// <summary>
    /// The player's weapon manager. It carries a primary and a secondary gun, one of them in hand, and keeps
    /// the clip of the other. Its gun clones get their clip back from here and a PlayerRangedWeaponDriver.
    /// </summary>
    public class PlayerWeaponManager : WeaponManager
    {
        /// <summary>
        /// Full gear ids ("itemID" + gun id) of the two guns; "" when the slot is empty.
        /// </summary>
        [HideInInspector]
        public string primaryID = "", secondaryID = "";
        /// <summary>
        /// Projectile item id and count of each gun's clip, as stored when that gun left the hand.
        /// </summary>
        [HideInInspector]
        public int primaryAmmo, primaryCount, secondaryAmmo, secondaryCount;
        /// <summary>
        /// True while the secondary gun is the one in hand.
        /// </summary>
        [HideInInspector]
        public bool secondary;
        [HideInInspector]
        public int Shot;
        public WeaponBackPoint weaponBackPoint;
        public Transform badgePoint;
        /// <summary>
        /// The plot ending with which this player's death ends the level, on foot or in a car that he drives.
        /// </summary>
        public PlotEnding downEnding;
        [SerializeField]
        private Vector2 hipFireAutoUnAimTime = new Vector2(1f, 1.5f);
        [SerializeField]
        private Vector2 blindAutoUnAimTime = new Vector2(1f, 1.5f);

        private GameObject badge;

        public Vector2 HipFireAutoUnAimTime { get { return hipFireAutoUnAimTime; } }
        public Vector2 BlindAutoUnAimTime { get { return blindAutoUnAimTime; } }
        public NVG NVG { get; set; }
        public AgentHealth Ah { get; private set; }
        public InGameHud InGameHud { get; private set; }
        public ItemMenuTab ItemTab { get; private set; }

        protected override void Awake()
        {
            // Base Awake must run first so WeaponEvents exists before any gun clone reads it.
            base.Awake();
            var playerSlot = PlayerSlot.Instance;
            InGameHud = playerSlot.hud;
            if (playerSlot.playerMenuEnabler)
            {
                ItemTab = playerSlot.playerMenuEnabler.GetTab<ItemMenuTab>();
            }
            Ah = GetComponent<AgentHealth>();
            StartUp(new WeaponManagerController(), gameObject, GetComponent<Animator>());
        }

        /// <summary>
        /// Sets both guns and their clips from a save and takes the primary in hand, or the secondary when
        /// there is no primary.
        /// </summary>
        public void LoadGuns(string _primaryID, string _secondaryID, int _primaryAmmo, int _primaryCount, int _secondaryAmmo, int _secondaryCount)
        {
            primaryID = _primaryID;
            secondaryID = _secondaryID;
            primaryAmmo = _primaryAmmo;
            primaryCount = _primaryCount;
            secondaryAmmo = _secondaryAmmo;
            secondaryCount = _secondaryCount;
            secondary = primaryID == "";
            string _inHandID = secondary ? secondaryID : primaryID;
            if (_inHandID != "")
            {
                StartUsingGearAsCurrentActive(_inHandID);
            }
        }

        /// <summary>
        /// Switches to the other gun, storing the clip of the gun in hand. A gun that is out is holstered
        /// first, and the other one is pulled out once it is in hand.
        /// </summary>
        public void TryUseAnother(int _curClipCount, int _currentProjectileID)
        {
            string _anotherID = secondary ? primaryID : secondaryID;
            if (_anotherID == "")
            {
                return;
            }
            StoreClip(_curClipCount, _currentProjectileID);
            secondary = !secondary;
            StartUsingGearAsCurrentActive(_anotherID);
        }

        /// <summary>
        /// Puts the gun into its slot, pistols into the secondary one. When that slot is in hand, or no gun
        /// is, the gun is taken in hand with the clip of the gun it replaces.
        /// </summary>
        public void EquipGun(InventoryItem _item, string _gunID)
        {
            bool _toSecondary = _item.GetComponent<RangedWeapon>().isSecondary;
            string _fullID = _item.ItemID + _gunID;
            if (_toSecondary)
            {
                secondaryID = _fullID;
            }
            else
            {
                primaryID = _fullID;
            }
            RangedWeapon _inHand = CurrentActiveGear as RangedWeapon;
            if (_inHand)
            {
                if (_toSecondary != secondary)
                {
                    return;
                }
                StoreClip(_inHand.CurClipProjectileCount, _inHand.CurrentProjectileID);
            }
            secondary = _toSecondary;
            StartUsingGearAsCurrentActive(_fullID);
        }

        /// <summary>
        /// Shows the badge at badgePoint in place of the previous one; null only removes it.
        /// </summary>
        public void LoadBadge(GameObject _badge)
        {
            if (badge)
            {
                Destroy(badge);
            }
            if (_badge)
            {
                badge = Instantiate(_badge, badgePoint);
            }
        }

        private void StoreClip(int _count, int _projectileID)
        {
            if (secondary)
            {
                secondaryCount = _count;
                secondaryAmmo = _projectileID;
            }
            else
            {
                primaryCount = _count;
                primaryAmmo = _projectileID;
            }
        }

        protected override void GetGearCloneOwnerSet(string _gearID, out WeaponBase _gear, out WeaponDriver _gearDriver)
        {
            _gear = null;
            _gearDriver = null;

            MainUI.GetItemIDFormGunID(_gearID, out int itemID, out string gunID);
            InventoryItem gearPrefab = ItemPrefabDictionary.GetItemFromDictionary(itemID);
            // Only ranged weapons are used; anything else leaves both outputs null.
            if (!gearPrefab || !gearPrefab.GetComponent<RangedWeapon>())
                return;

            RangedWeapon instantiatedClone = Instantiate(gearPrefab.gameObject).GetComponent<RangedWeapon>();
            DontDestroyOnLoad(instantiatedClone.gameObject);
            instantiatedClone.GunID = gunID;
            // Restores the clip stored for the slot in hand.
            instantiatedClone.SetInt(true);
            _gear = instantiatedClone;
            // The owner must be set before AddComponent, because the driver's Awake runs at once.
            _gear.SetOwner(GearOwner);
            _gearDriver = instantiatedClone.gameObject.AddComponent<PlayerRangedWeaponDriver>();
        }

        /// <summary>
        /// The gun that left the hand is destroyed; only its clip is kept.
        /// </summary>
        protected override void OnChangeGear(WeaponBase oldGear, WeaponBase newGear)
        {
            if (oldGear)
            {
                Destroy(oldGear.gameObject);
            }
        }

        /// <summary>
        /// The player's death on foot ends the level as a car's does: with downEnding, else MainUI's hunmanDown.
        /// </summary>
        protected override void OnAgentDead()
        {
            base.OnAgentDead();
            if (MainUI.Instance.levelManager)
            {
                MainUI.Instance.levelManager.GameOver(downEnding ? downEnding : MainUI.Instance.hunmanDown);
            }
        }

        /// <summary>
        /// A switch that had to wait for the previous gun to be holstered pulls the new gun out.
        /// </summary>
        protected override void OnStoppedUsingOnCannotStopQuickSetPending()
        {
            base.OnStoppedUsingOnCannotStopQuickSetPending();
            if (CanGearNDriverProcessCommand(new GearCommandPullOutWeapon()))
            {
                SendCommandToCurrentActiveGearNDriver(new GearCommandPullOutWeapon());
            }
        }
    }
}
