/*
 * Asset, created from the Inventory/Item Type Bind menu, that pairs an ItemType with a HUD
 * background colour; ItemPrefabDictionary.GetItemTypeBind returns the first bind for a given type.
 */
using UnityEngine;

namespace Assets.IntenseTPS.Scripts.Inventory
{
    [CreateAssetMenu(fileName = "New item type", menuName = "Inventory/Item Type Bind", order = 1)]
    public class ItemTypeBind : ScriptableObject
    {
        [SerializeField] ItemType itemType;

        [SerializeField] private Color invHudBackgroundColor;

        public ItemType ItemType
        {
            get { return itemType; }
        }

        public Color InvHudBackgroundColor
        {
            get { return invHudBackgroundColor; }
        }
    }
}
