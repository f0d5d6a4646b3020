/*
 * Base component for projectile objects: holds an inspector-set display name and HUD sprite, and
 * reads a numeric id from an inventory component on the same GameObject.
 */
using Assets.IntenseTPS.Scripts.Inventory;
using UnityEngine;

namespace Assets.IntenseTPS.Scripts.Controllers.Humanoid.Gear.Weapon.RangedWeapons
{
    public abstract class Projectile : MonoBehaviour
    {
        [SerializeField] private string projectileName = "Enter Projectile name here...";
        [SerializeField] private Sprite hudSprite;

        public string ProjectileName
        {
            get { return projectileName; }
        }

        public Sprite HudSprite
        {
            get { return hudSprite; }
        }

        /// <summary>
        /// Checks InventoryItem first, then InventoryItemID, and returns the ItemID of the first
        /// one attached, so InventoryItem wins when both exist.
        /// </summary>
        public int ProjectileId
        {
            get
            {
                InventoryItem inventoryItem = GetComponent<InventoryItem>();
                if (inventoryItem)
                {
                    return inventoryItem.ItemID;
                }

                InventoryItemID inventoryItemID = GetComponent<InventoryItemID>();
                if (inventoryItemID)
                {
                    return inventoryItemID.ItemID;
                }

                // Neither component is attached.
                return 0;
            }
        }
    }
}
