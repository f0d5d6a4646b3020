using UnityEngine;

namespace Assets.IntenseTPS.Scripts.Inventory.PlayerMenu.ItemMenuTab.ItemOptions.ScriptableOptions
{
    /// <summary>
    /// One option of an item's menu, such as equip or eat. The asset gives the name; ItemMatrix clones
    /// it for each menu it opens and Inits the clone with the item and cell the menu is for. Listeners
    /// registered for the item pick the option by OptionName.
    /// </summary>
    [CreateAssetMenu(fileName = "New item option", menuName = "Inventory/Item Option", order = 1)]
    public class ScriptableOptionBase : ScriptableObject
    {
        [SerializeField] private string optionName;

        public string OptionName => optionName;

        public InventoryItem Item { get; private set; }

        /// <summary>
        /// The cell of the item that the options are shown beside.
        /// </summary>
        public ItemMenuCell SelectedCell { get; private set; }

        public virtual void Init(ItemMatrix _matrix, InventoryItem _item, ItemMenuCell _selectedCell)
        {
            Item = _item;
            SelectedCell = _selectedCell;
        }
    }
}
