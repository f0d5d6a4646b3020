/*
 * Eats food from the player's inventory menu. On Awake it finds the item tab through the menu
 * enabler and listens for option clicks on health items, and on destroy it removes that listener.
 * When the clicked option is the eat option and the item has a Food component, the player's
 * AgentHealth heals by the food's values and one item is removed from the selected cell.
 */
using Assets.IntenseTPS.Scripts.Common;
using Assets.IntenseTPS.Scripts.Inventory;
using Assets.IntenseTPS.Scripts.Inventory.PlayerMenu;
using Assets.IntenseTPS.Scripts.Inventory.PlayerMenu.ItemMenuTab;
using UnityEngine;
using static Assets.IntenseTPS.Scripts.Inventory.PlayerMenu.ItemMenuTab.ItemMenuTab;

namespace Assets.IntenseTPS.Scripts.Controllers.Humanoid.Gear {
    public class PlayerFoodManager : MonoBehaviour {

        [SerializeField]
        PlayerMenuEnabler menuEnabler;
        ItemMenuCell cell;

        AgentHealth Ah;

        ItemMenuTab itemTab;
        public ItemMenuTab ItemTab => itemTab;
        protected virtual void Awake() {
            Ah = gameObject.GetComponent<AgentHealth>();
            if (menuEnabler) {
                itemTab = menuEnabler.GetTab<ItemMenuTab>();
            }
            if (ItemTab) {
                ItemTab._ItemMatrix.AddItemOptionListener(ItemType.Health, OptionActionType.ONCLICKOPTION, OnItemOptionClick);
            }
        }
        private void OnDestroy() {
            // The matrix check skips removing the listener when the tab's matrix is null.
            if (ItemTab && ItemTab._ItemMatrix != null) {
                ItemTab._ItemMatrix.RemoveItemOptionListener(ItemType.Health, OptionActionType.ONCLICKOPTION, OnItemOptionClick);
            }
        }
        private void OnItemOptionClick(ItemOptionEventArgs args) {
            if (args.ItemOption.OptionName == GameManager.eatItemOptionName) {
                var food = args.InventoryItem.gameObject;
                cell = args.ItemOption.SelectedCell;
                if (food.GetComponent<Food>()) {
                    var foodeffect = food.GetComponent<Food>();
                    Ah.Heal(foodeffect.Effcet, foodeffect.IsFood);
                    ItemTab._ItemMatrix.Destroy(cell.StartCell, 1);
                }
            }
        }
    }
}
