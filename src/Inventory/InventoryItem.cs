/*
 * Holds an inventory item's data on a prefab: names and info in two variants chosen by
 * GameManager.english, an ID, a sprite grid, a type, a select-data group, a display scale and menu
 * options. When an instance wakes, Awake swaps this component for an InventoryItemID that carries
 * only the ID. Scene objects are therefore identified by that smaller component, while the full
 * data stays on the prefab listed in ItemPrefabDictionary. GetItemID reads whichever of the two
 * components is present.
 */
using System.Collections.Generic;
using Assets.IntenseTPS.Scripts.Common;
using Assets.IntenseTPS.Scripts.Controllers.Humanoid.Gear.Weapon.RangedWeapons;
using Assets.IntenseTPS.Scripts.Inventory.PlayerMenu.ItemMenuTab.ItemOptions.ScriptableOptions;
using UnityEngine;

namespace Assets.IntenseTPS.Scripts.Inventory
{
    public class InventoryItem : MonoBehaviour
    {
        public string itemNameE;
        public string itemNameC;

        [SerializeField] private int itemID;
        public string itemInfoE;
        public string itemInfoC;

        [SerializeField] private int spriteRowCount = 1;
        [SerializeField] private int spriteColumnCount = 1;
        [SerializeField] private int overlapCount = 1;
        [SerializeField] private Color invBackGroundColor = Color.white;

        [SerializeField] private List<Sprite> sprites;

        [SerializeField] private ItemType itemType;

        [SerializeField] private string selectData;

        [SerializeField] private float displayScal = 1;

        [SerializeField] private float recoveryValue = 0.1f;

        [SerializeField]
        private List<ScriptableOptionBase> itemOptions;

        /// <summary>
        /// Checks InventoryItemID first because live instances have already traded their
        /// InventoryItem for it in Awake, while a prefab reference still carries InventoryItem.
        /// Returns -1 for a null or destroyed object and for one with neither component.
        /// </summary>
        public static int GetItemID(GameObject _go)
        {
            if (_go)
            {
                if (_go.GetComponent<InventoryItemID>())
                {
                    return _go.GetComponent<InventoryItemID>().ItemID;
                }

                if (_go.GetComponent<InventoryItem>())
                {

                    return _go.GetComponent<InventoryItem>().ItemID;
                }
                else
                {
                    return -1;
                }
            }
            return -1;
        }
        /// <summary>
        /// Returns the E variant when GameManager.english is set and the C variant otherwise;
        /// ItemName reads through this getter, and ItemInfoS follows the same rule.
        /// </summary>
        public string ItemNameS
        {
            get
            {
                if (GameManager.english)
                {
                    return itemNameE;
                }
                else
                {
                    return itemNameC;
                }
            }
        }

        public string ItemInfoS
        {
            get
            {
                if (GameManager.english)
                {
                    return itemInfoE;
                }
                else
                {
                    return itemInfoC;
                }
            }
        }

        public string ItemName
        {
            get { return ItemNameS; }
        }

        public int ItemID
        {
            get { return itemID; }
        }

        public string ItemInfo
        {
            get { return ItemInfoS; }
        }

        public int RowCount
        {
            get { return spriteRowCount; }
        }

        public int ColumnCount
        {
            get { return spriteColumnCount; }
        }

        public int OverlapCount
        {
            get { return overlapCount; }
        }

        public Color InvBackGroundColor
        {
            get { return invBackGroundColor; }
        }

        public ItemType ItemType
        {
            get { return itemType; }
        }

        public string SeletData
        {
            get { return selectData; }
        }

        public float RecoveryValue
        {
            get { return recoveryValue; }
        }

        public float DisplayScal
        {
            get { return displayScal; }
        }

        public List<ScriptableOptionBase> ItemOptions
        {
            get { return itemOptions; }
        }

        /// <summary>
        /// The ID is copied into the new component before this one is destroyed, because the
        /// serialized itemID goes away with this component.
        /// </summary>
        void Awake()
        {
            gameObject.AddComponent<InventoryItemID>().ItemID = itemID;
            Destroy(this);
        }

        /// <summary>
        /// Maps grid coordinates to a flat index into sprites, clamping only negative x and y to 0.
        /// When columns &gt;= rows, x is scaled by the row count and y by 1; otherwise x is scaled
        /// by 1 and y by the column count. Example: with 2 rows and 3 columns, (1,1) gives 1*2+1 =
        /// 3; with 3 rows and 2 columns, (1,1) gives 1+1*2 = 3. Callers must keep coordinates
        /// inside the grid so the index stays below sprites.Count.
        /// </summary>
        public Sprite GetSprite(int x, int y)
        {
            return sprites[
                (x < 0 ? 0 : x) * (spriteColumnCount >= spriteRowCount ? spriteRowCount : 1) +
                (y < 0 ? 0 : y) * (spriteRowCount > spriteColumnCount ? spriteColumnCount : 1)];
        }
    }
}
