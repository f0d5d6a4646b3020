/*
 * Groups the inspector-set configuration for the item grid menu: grid size limits, the cell and
 * inactive-cell prefabs, the layout container, the info, examine, drop/destroy and options panels,
 * and the drag and hover settings. Each setting is a private serialized field exposed through a
 * get-only property, so other code can read the values but only the inspector sets them. The two
 * weapon slot references are the exception, as public fields. The nested classes are serializable,
 * so they appear as foldout groups inside the owner's inspector.
 */
using Assets.IntenseTPS.Scripts.Inventory.PlayerMenu.ItemMenuTab.ItemOptions;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.IntenseTPS.Scripts.Inventory.PlayerMenu.ItemMenuTab
{
    [System.Serializable]
    public class ItemMatrixProps
    {
        [SerializeField] private int activeRowCount;
        [SerializeField] private int activeColumnCount;
        [SerializeField] private ItemMenuCell cellPrefab;
        [SerializeField] private GameObject inActivePrefab;
        [SerializeField] private GridLayoutGroup content;
        [SerializeField] private int maxRowOrColumn;
        [Space]
        [SerializeField] private InfoPanel infoPanel;
        [SerializeField] private ExaminePanel examinePanel;
        [SerializeField] private DropDestroySliderPanel dropDestroyPanel;
        [SerializeField] private Dragging dragging;
        [SerializeField] private HighLighting highlight;
        [SerializeField] private ItemOptions itemOptions;
        /// <summary>
        /// These are plain public fields rather than get-only properties, so unlike the other
        /// settings they can be reassigned from code at runtime.
        /// </summary>
        public WeaponSlot secondaryWeaponSlot;
        public WeaponSlot primaryWeaponSlot;


        public HighLighting Highlight { get { return highlight; } }
        public Dragging DragProps { get { return dragging; } }
        public ItemMenuCell CellPrefab { get { return cellPrefab; } }
        public GameObject InActivePrefab { get { return inActivePrefab; } }
        public GridLayoutGroup Content { get { return content; } }
        public int MaxRowOrColumn { get { return maxRowOrColumn; } }
        public int ActiveRowCount { get { return activeRowCount; } }
        public int ActiveColumnCount { get { return activeColumnCount; } }
        public InfoPanel ItemInfoPanel { get { return infoPanel; } }
        public ExaminePanel ExaminePanel { get { return examinePanel; } }
        public ItemOptions ItemOptionProps { get { return itemOptions; } }
        public DropDestroySliderPanel DropDestroyPanel { get { return dropDestroyPanel; } }

        
        [System.Serializable]
        public class InfoPanel
        {
            [SerializeField] private Text itemNameText;
            [SerializeField] private Text itemInfoText;
            public Text ItemNameText { get { return itemNameText; } }
            public Text ItemInfoText { get { return itemInfoText; } }
        }
        [System.Serializable]
        public class HighLighting
        {
            /// <summary>
            /// Added to the alpha channel of a cell's background when the pointer enters. With an
            /// item colour alpha of 0.5 and the default 0.2, the hovered item's cells become 0.7.
            /// The Range attribute only limits the inspector slider.
            /// </summary>
            [SerializeField, Range(0f, 1f)]private float highlightAlphaIncrease = 0.2f;
            public float HighlightAlphaIncrease { get { return highlightAlphaIncrease; } }
        }
        [System.Serializable]
        public class Dragging
        {
            [SerializeField] private Vector3 dragItemPositionDist = new Vector3(10f, 10f, 10f);
            [SerializeField] private Camera uiRayCamera;
            [SerializeField] private LayerMask uiRayMask;
            /// <summary>
            /// Applied to every cell of the dragged item while ItemMatrix.GreenDrag is true. The
            /// cannot-drop colour is used otherwise.
            /// </summary>
            [SerializeField] private Color canDropBackgroundColor;
            [SerializeField] private Color cannotDropBackgroundColor;
            public Camera UiRayCamera { get { return uiRayCamera; } }
            public LayerMask UiRayMask { get { return uiRayMask; } }
            public Vector3 DragItemPositionDist { get { return dragItemPositionDist; } }
            public Color CanDropBackgroundColor { get { return canDropBackgroundColor; } }
            public Color CannotDropBackgroundColor { get { return cannotDropBackgroundColor; } }
        }
        [System.Serializable]
        public class ItemOptions
        {
            /// <summary>
            /// This value is separate from the one of the same name in HighLighting, and changing
            /// one does not affect the other.
            /// </summary>
            [SerializeField, Range(0f, 1f)] private float highlightAlphaIncrease = 0.2f;
            [SerializeField] private ItemOptionMono itemOptionPrefab;
            [SerializeField] private float optionSpace;
            public ItemOptionMono ItemOptionPrefab { get { return itemOptionPrefab; } }
            public float OptionSpace { get { return optionSpace; } }
            public float HighlightAlphaIncrease { get { return highlightAlphaIncrease; } }
        }
    }
}
