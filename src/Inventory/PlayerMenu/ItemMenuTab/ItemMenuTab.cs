using System;
using System.Collections.Generic;
using Assets.IntenseTPS.Scripts.Common;
using Assets.IntenseTPS.Scripts.Controllers.Humanoid.Gear.Weapon;
using UnityEngine;

namespace Assets.IntenseTPS.Scripts.Inventory.PlayerMenu.ItemMenuTab
{
    /// <summary>
    /// The inventory tab of the player menu. It owns the item grid, collects world items into it, and
    /// opens the examine and drop panels from the options of the same names.
    /// </summary>
    public class ItemMenuTab : TabPanelBase
    {
        public static readonly string examineItemOptionName = "检查";
        public static readonly string dropItemOptionName = "丢弃";
        public static readonly string destroyItemOptionName = "回收";

        public ItemMatrixProps cellMatrixProps;

        /// <summary>
        /// The on-foot player's, found each time the menu opens.
        /// </summary>
        [HideInInspector] public PlayerWeaponManager playerWeaponManager;

        /// <summary>
        /// Full id (item id + gun id) and count of every item that enters the grid.
        /// </summary>
        public Action<string, int> onItemCollect;

        private bool optionListenersAdded;

        public ItemMatrix _ItemMatrix { get; private set; }

        public ItemMatrixProps CellMatrixProps => cellMatrixProps;

        private void Awake()
        {
            _ItemMatrix = new ItemMatrix(cellMatrixProps);
            if (cellMatrixProps.ExaminePanel)
            {
                cellMatrixProps.ExaminePanel.itemMatrix = _ItemMatrix;
                cellMatrixProps.ExaminePanel.itemMenuTab = this;
            }
        }

        private void OnEnable()
        {
            _ItemMatrix.OnEnable();
        }

        private void OnDisable()
        {
            _ItemMatrix.OnDisable();
        }

        private void OnApplicationFocus(bool focus)
        {
            _ItemMatrix.OnApplicationFocus(focus);
        }

        /// <summary>
        /// The item dictionary is built by the time a menu opens, so the option listeners are added
        /// then, once.
        /// </summary>
        public override void OnTabManagerEnabled()
        {
            playerWeaponManager = PlayerSlot.playerTransform ? PlayerSlot.playerTransform.GetComponent<PlayerWeaponManager>() : null;
            if (optionListenersAdded)
            {
                return;
            }
            optionListenersAdded = true;
            foreach (ItemType itemType in Enum.GetValues(typeof(ItemType)))
            {
                _ItemMatrix.AddItemOptionListener(itemType, OptionActionType.ONCLICKOPTION, OnItemOptionClick);
            }
        }

        /// <summary>
        /// A closed menu drops what is dragged and closes the options.
        /// </summary>
        public override void OnTabManagerDisabled()
        {
            _ItemMatrix.OnDisable();
        }

        public int GetItemCount(int _itemId)
        {
            return _ItemMatrix.GetItemCount(_itemId);
        }

        public List<string> GetThrowableIDOfMatrix()
        {
            return _ItemMatrix.GetThrowableOfMatrix();
        }

        /// <summary>
        /// A world item (InventoryItemID) or a container of items (PrefabContainer); _itemId is 0 for
        /// anything else.
        /// </summary>
        public bool IsCollectable(GameObject _go, out int _itemId)
        {
            _itemId = 0;
            InventoryItemID _id = _go.GetComponent<InventoryItemID>();
            if (_id)
            {
                _itemId = _id.ItemID;
                return true;
            }
            PrefabContainer _container = _go.GetComponent<PrefabContainer>();
            if (_container && _container.InventoryItem)
            {
                _itemId = _container.InventoryItemId;
                return true;
            }
            return false;
        }

        public bool CanCollectItem(InventoryItemID _id)
        {
            if (!_id)
            {
                return false;
            }
            InventoryItem _item = ItemPrefabDictionary.GetItemFromDictionary(_id.ItemID);
            return _item && _ItemMatrix.CanInsertAnyFromStart(_item, InVector2.zero);
        }

        public bool CanCollectContainer(PrefabContainer _container)
        {
            return _container && _container.InventoryItem && _container.currentCount > 0
                && _ItemMatrix.CanInsertAnyFromStart(_container.InventoryItem, InVector2.zero);
        }

        /// <summary>
        /// Puts up to _count of the world item, or as much of a container as fits, into the grid; with
        /// _destroyCollected the world object goes once nothing is left in it.
        /// </summary>
        public void CollectItemQuick(GameObject _go, bool _destroyCollected, int _count)
        {
            InventoryItemID _id = _go.GetComponent<InventoryItemID>();
            if (_id)
            {
                InventoryItem _item = ItemPrefabDictionary.GetItemFromDictionary(_id.ItemID);
                if (!_item)
                {
                    return;
                }
                int _collected = _count - _ItemMatrix.TryInsertItemSequenced(_item, _id.GunID, _count);
                if (_collected > 0)
                {
                    OnCollect(_item.ItemID + _id.GunID, _collected);
                    if (_destroyCollected)
                    {
                        Destroy(_go);
                    }
                }
                return;
            }

            PrefabContainer _container = _go.GetComponent<PrefabContainer>();
            if (_container && _container.InventoryItem)
            {
                int _tryCount = _container.currentCount;
                int _collected = _tryCount - _ItemMatrix.TryInsertItemSequenced(_container.InventoryItem, "-1", _tryCount);
                _container.currentCount -= _collected;
                if (_collected > 0)
                {
                    OnCollect(_container.InventoryItemId + "-1", _collected);
                }
                if (_container.currentCount <= 0 && _destroyCollected)
                {
                    Destroy(_go);
                }
            }
        }

        /// <summary>
        /// Puts one item into the grid; false when there is no room.
        /// </summary>
        public bool SingleCollect(InventoryItem _item, string _gunID)
        {
            if (!_item || _ItemMatrix.TryInsertItemSequenced(_item, _gunID, 1) > 0)
            {
                return false;
            }
            if (onItemCollect != null)
            {
                onItemCollect(_item.ItemID + _gunID, 1);
            }
            return true;
        }

        private void OnCollect(string _fullId, int _count)
        {
            MainUI.Instance.DefaultSound(3);
            if (onItemCollect != null)
            {
                onItemCollect(_fullId, _count);
            }
        }

        private void OnItemOptionClick(ItemOptionEventArgs args)
        {
            ItemMenuCell _cell = args.ItemOption.SelectedCell;
            if (args.ItemOption.OptionName == examineItemOptionName)
            {
                Examine(_cell);
            }
            else if (args.ItemOption.OptionName == dropItemOptionName)
            {
                cellMatrixProps.DropDestroyPanel.InitEnable(args.InventoryItem, _ItemMatrix, true, _cell);
            }
            else if (args.ItemOption.OptionName == destroyItemOptionName)
            {
                cellMatrixProps.DropDestroyPanel.InitEnable(args.InventoryItem, _ItemMatrix, false, _cell);
            }
        }

        /// <summary>
        /// The menu gives way to the examine panel, which brings it back when it closes.
        /// </summary>
        private void Examine(ItemMenuCell _cell)
        {
            ExaminePanel _panel = cellMatrixProps.ExaminePanel;
            _panel._cell = _cell.StartCell;
            _panel.playerMenuEnabler.PauseGame(false);
            _panel.InitEnable(Instantiate(_cell.Item.gameObject), _cell.GunID, _cell.Item.ItemID);
        }
    }
}
