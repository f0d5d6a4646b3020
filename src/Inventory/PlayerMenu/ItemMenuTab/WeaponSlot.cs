using Assets.IntenseTPS.Scripts.Common;
using Assets.IntenseTPS.Scripts.Controllers.Humanoid.Gear.Weapon;
using Assets.IntenseTPS.Scripts.Controllers.Humanoid.Gear.Weapon.RangedWeapons;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.IntenseTPS.Scripts.Inventory.PlayerMenu.ItemMenuTab
{
    /// <summary>
    /// The primary or secondary gun slot beside the inventory grid. A gun dragged onto it from the grid
    /// is equipped, and the gun it replaces goes back into the grid. It shows the gun the player's
    /// weapon manager holds for this slot.
    /// </summary>
    public class WeaponSlot : MonoBehaviour
    {
        public Image gunImage;

        [HideInInspector] public ItemMatrix _matrix;
        [HideInInspector] public PlayerWeaponManager _plm;

        private string shownID = "";

        private bool IsSecondary => _matrix.MatrixProps.secondaryWeaponSlot == this;

        /// <summary>
        /// False, and nothing changes, when there is no on-foot player or no room in the grid for the
        /// gun that is replaced.
        /// </summary>
        public bool InSlot(InventoryItem _item, string _gunID)
        {
            if (!FindWeaponManager())
            {
                return false;
            }

            string _oldID = _item.GetComponent<RangedWeapon>().isSecondary ? _plm.secondaryID : _plm.primaryID;
            InventoryItem _oldItem = null;
            string _oldGunID = "";
            if (_oldID != "")
            {
                int _oldItemID;
                MainUI.GetItemIDFormGunID(_oldID, out _oldItemID, out _oldGunID);
                _oldItem = ItemPrefabDictionary.GetItemFromDictionary(_oldItemID);
                if (_oldItem && !_matrix.CanInsertAnyFromStart(_oldItem, InVector2.zero))
                {
                    return false;
                }
            }

            _plm.EquipGun(_item, _gunID);
            if (_oldItem)
            {
                _matrix.TryInsertItemSequenced(_oldItem, _oldGunID, 1);
            }
            return true;
        }

        public void Clear()
        {
            shownID = "";
            gunImage.sprite = null;
            gunImage.enabled = false;
        }

        private bool FindWeaponManager()
        {
            if (!_plm && PlayerSlot.playerTransform)
            {
                _plm = PlayerSlot.playerTransform.GetComponent<PlayerWeaponManager>();
            }
            return _plm;
        }

        private void Update()
        {
            if (_matrix == null || !FindWeaponManager())
            {
                return;
            }

            string _id = IsSecondary ? _plm.secondaryID : _plm.primaryID;
            if (_id == shownID)
            {
                return;
            }

            Clear();
            shownID = _id;
            if (_id == "")
            {
                return;
            }

            int _itemID;
            string _gunID;
            MainUI.GetItemIDFormGunID(_id, out _itemID, out _gunID);
            InventoryItem _item = ItemPrefabDictionary.GetItemFromDictionary(_itemID);
            if (_item)
            {
                gunImage.sprite = _item.GetComponent<RangedWeapon>().HudSprite;
                gunImage.enabled = true;
            }
        }
    }
}
