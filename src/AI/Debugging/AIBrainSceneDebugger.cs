/*
 * Shows one chosen part of an agent's brain as a scrolling list of UI text rows, refreshed in
 * every LateUpdate. Each frame it collects the items of the selected section into a new list. It
 * spawns a row from the entry prefab for each item not yet shown and destroys rows whose item is
 * gone. It then rewrites every row's text with its position and the item's ToString. Rows are
 * matched to items by Equals, so an item keeps the same row object from frame to frame.
 */
using Assets.IntenseTPS.Scripts.AI.AIGoals;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.IntenseTPS.Scripts.AI.Debugging
{
    public class AIBrainSceneDebugger : MonoBehaviour
    {

        /// <summary>
        /// Pairs one spawned row with the brain item it shows. The Text is looked up only once, in
        /// the constructor, from the row or its children.
        /// </summary>
        private class EntryContainer
        {
            public GameObject Entry { get; private set; }
            public object Item { get; private set; }
            public Text TextComponent { get; private set; }

            /// <summary>
            /// Puts the given number label in front of the item's text. Does nothing if the row has
            /// no Text or no item.
            /// </summary>
            public void UpdateText(string _no = "")
            {
                if (TextComponent && Item != null)
                    TextComponent.text = _no + Item.ToString();
            }

            public EntryContainer(GameObject _entry, object _item)
            {
                Entry = _entry;
                Item = _item;
                TextComponent = Entry.GetComponentInChildren<Text>();
            }
        }

        [SerializeField]
        private AIMono aiMono;
        [SerializeField]
        private DebugType debugWhat;

        [SerializeField]
        private GameObject scrollEntry;
        [SerializeField]
        private Text titleText;
        [SerializeField]
        private GridLayoutGroup content_gr;

        private List<EntryContainer> entries;

        private void Awake()
        {
            entries = new List<EntryContainer>();
        }

        private void LateUpdate()
        {
            RectTransform rect = content_gr ? content_gr.GetComponent<RectTransform>() : null;

            // Skips the whole frame while any link is missing, including while the brain is null.
            // The existing rows then stay exactly as they were.
            if (!aiMono || aiMono.Brain == null || !rect || !scrollEntry)
                return;

            AIBrain brain = aiMono.Brain;
            List<object> debugging = new List<object>();
            // A null section leaves this list empty, so the removal pass below destroys every row.
            switch (debugWhat)
            {
                case DebugType.ActivePlan:
                    if (brain.Plan != null)
                    {
                        foreach (var item in brain.Plan)
                        {
                            debugging.Add(item);
                        }
                    }
                    break;
                case DebugType.GoalOrder:
                    if (brain.Goals != null)
                    {
                        foreach (var item in brain.Goals)
                        {
                            debugging.Add(item);
                        }
                    }
                    break;
                case DebugType.Memory:
                    if (brain.Memory != null)
                    {
                        foreach (var item in brain.Memory.Items)
                        {
                            debugging.Add(item);
                        }
                    }
                    break;
                case DebugType.WorldState:
                    if (brain.WorldState != null)
                    {
                        foreach (var item in brain.WorldState.conditions)
                        {
                            debugging.Add(item);
                        }
                    }
                    break;
                case DebugType.Blackboard:
                    if (brain.Blackboard != null)
                    {
                        foreach (var item in brain.Blackboard.DataWrappers)
                        {
                            debugging.Add(item);
                        }
                    }
                    break;
                default:
                    break;
            }

            if (titleText)
                titleText.text = debugWhat.ToString();

            // New items are appended at the end, so rows keep the order in which they were first
            // seen, not the section's current order.
            foreach (var item in debugging)
            {
                if (entries.FirstOrDefault(x => x.Item.Equals(item)) == null)
                {
                    AddEntry(item, rect);
                }
            }

            // Rows to drop are collected first, because DeleteEntry removes from entries and that
            // would break the enumeration below.
            List<EntryContainer> toRemove = new List<EntryContainer>();

            foreach (var item in entries)
            {
                if (debugging.FirstOrDefault(x => x.Equals(item.Item)) == null)
                {
                    toRemove.Add(item);
                }
            }

            foreach (var item in toRemove)
            {
                DeleteEntry(item);
            }

            // Example: when a plan changes from [A, B] to [B, C], A's row is destroyed and C's is
            // appended, which gives the rows "1 - B" and "2 - C".
            for (int i = 0; i < entries.Count; i++)
            {
                entries[i].UpdateText(i + 1 + " - ");
            }
        }

        /// <summary>
        /// The row is instantiated under the grid's transform so that the layout group places it.
        /// </summary>
        private void AddEntry(object _item, Transform _content)
        {
            entries.Add(
                new EntryContainer(Instantiate(scrollEntry, _content), _item));
        }

        private void DeleteEntry(EntryContainer _item)
        {
            if (_item != null)
            {
                Destroy(_item.Entry);
                entries.Remove(_item);
            }
        }

    }
}
