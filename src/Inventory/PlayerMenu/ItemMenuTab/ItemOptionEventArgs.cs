/*
 * Carries data to item option event handlers and stores their callbacks by event type.
 * ItemOptionEventArgs holds the option, the item and a numeric event type, with IsVisible starting
 * true and left writable. OptionActionType defines the numeric event codes and keeps one callback
 * and one listener count per slot.
 */
using Assets.IntenseTPS.Scripts.Inventory.PlayerMenu.ItemMenuTab.ItemOptions.ScriptableOptions;
using System;
using System.Collections.Generic;

namespace Assets.IntenseTPS.Scripts.Inventory.PlayerMenu.ItemMenuTab
{
    public class ItemOptionEventArgs
    {
        public ScriptableOptionBase ItemOption { get; set; }
        public InventoryItem InventoryItem { get; private set; }
        public ushort OptionEventType { get; private set; }
        public bool IsVisible { get; set; }
        public ItemOptionEventArgs(ScriptableOptionBase _itemOption, InventoryItem _item, ushort _optionEventType)
        {
            IsVisible = true;
            ItemOption = _itemOption;
            OptionEventType = _optionEventType;
            InventoryItem = _item;
        }
    }
    public class OptionActionType
    {
        /// <summary>
        /// These codes also serve as indices into actions and actionListenerCounts.
        /// </summary>
        public static ushort ONBEFORECREATEOPTION = 0;
        public static ushort ONAFTERCREATEOPTION = 1;
        public static ushort ONCLICKOPTION = 2;
        public static ushort ONPOINTERENTEROPTION = 3;
        public static ushort ONPOINTEREXITOPTION = 4;
        public static ushort ALLACTIONS = ushort.MaxValue;
        public static ushort actionTypeCount = 6;
        public List<Action<ItemOptionEventArgs>> actions;//Initial 6
        public List<int> actionListenerCounts;
        public OptionActionType()
        {
            actions = new List<Action<ItemOptionEventArgs>>();
            actionListenerCounts = new List<int>(5);
            for(int i = 0; i < actionTypeCount; i++)
            {
                // A no-op placeholder in each slot lets callers invoke or combine an action
                // without a null check.
                actions.Add((args) => { });
                // Every listener count starts at zero, one per action slot.
                actionListenerCounts.Add(0);
            }
        }
    }
}
