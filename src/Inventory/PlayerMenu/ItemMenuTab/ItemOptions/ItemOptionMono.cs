/*
 * Relays Unity's pointer click, enter and exit events on an option button to the assigned
 * callbacks, passing the button itself so one handler can tell the options apart; an event whose
 * callback is unassigned is dropped.
 */
using System;
using Assets.IntenseTPS.Scripts.Inventory.PlayerMenu.ItemMenuTab.ItemOptions.ScriptableOptions;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Assets.IntenseTPS.Scripts.Inventory.PlayerMenu.ItemMenuTab.ItemOptions
{
    /// <summary>
    /// The button of one item option; it hands its pointer events to ItemMatrix.
    /// </summary>
    public class ItemOptionMono : MonoBehaviour, IPointerClickHandler, IPointerEnterHandler, IPointerExitHandler
    {
        [SerializeField] private Text optionNameText;
        [HideInInspector] public ScriptableOptionBase optionScriptableClone;

        /// <summary>
        /// These are public delegate fields, so assigning with = replaces any earlier handler while
        /// += adds another.
        /// </summary>
        public Action<ItemOptionMono> onPointerClick, onPointerEnter, onPointerExit;

        public ItemMatrix ItemMatrix { get; set; }

        public void PrintNameFromOption()
        {
            // optionScriptableClone must be assigned first, since the label text is read from its
            // OptionName.
            optionNameText.text = optionScriptableClone.OptionName;
        }

        public void OnPointerClick(PointerEventData data)
        {
            if (onPointerClick != null)
            {
                onPointerClick(this);
            }
        }

        public void OnPointerEnter(PointerEventData data)
        {
            if (onPointerEnter != null)
            {
                onPointerEnter(this);
            }
        }

        public void OnPointerExit(PointerEventData data)
        {
            if (onPointerExit != null)
            {
                onPointerExit(this);
            }
        }
    }
}
