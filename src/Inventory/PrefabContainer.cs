/*
 * Component that references an InventoryItem prefab and keeps a count starting at 1.
 */
using UnityEngine;

namespace Assets.IntenseTPS.Scripts.Inventory
{
    public class PrefabContainer : MonoBehaviour
    {
        [SerializeField] private InventoryItem inventoryItem;

        public InventoryItem InventoryItem
        {
            get { return inventoryItem; }
        } 
        
        /// <summary>
        /// Returns 0 when no item is assigned, whereas InventoryItem.GetItemID uses -1 for a
        /// missing item.
        /// </summary>
        public int InventoryItemId
        {
            get
            {
                if (!inventoryItem) { return 0; }
                else
                {
                    return inventoryItem.ItemID;
                }
            }
        }

        public int currentCount = 1;
    }
}
