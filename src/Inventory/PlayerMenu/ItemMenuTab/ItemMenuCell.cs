/*
 * One cell of the item grid UI. An item can cover several cells, and each covered cell holds the
 * same item, its offset inside the item and the grid index of the item's start cell. This lets any
 * cell ask the owning ItemMatrix for all cells of its item. Unity's event system calls the pointer
 * and drag handlers, which do local visual work (sprite, background, hover highlight, drag
 * colours) and then pass a CellMouseData to an optional Action callback set by other code.
 * ItemMenuCellFlag wraps an optional text label shown on the cell.
 */
using Assets.IntenseTPS.Scripts.Common;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
namespace Assets.IntenseTPS.Scripts.Inventory.PlayerMenu.ItemMenuTab
{
    /// <summary>
    /// Pairs the raw pointer event with the cell that received it, so one callback can serve every
    /// cell.
    /// </summary>
    public class CellMouseData
    {
        public CellMouseData(PointerEventData _pointerEventData, ItemMenuCell _cell)
        {
            PointerEventData = _pointerEventData;
            Cell = _cell;
        }
        public PointerEventData PointerEventData { get; private set; }
        public ItemMenuCell Cell { get; private set; }
    }
    public class ItemMenuCell : MonoBehaviour, IDragHandler, IBeginDragHandler, IEndDragHandler, IPointerClickHandler, IPointerEnterHandler, IPointerExitHandler
    {
        [SerializeField] private Image spriteImage;
        [SerializeField] private Image selfImage;
        [SerializeField] private Sprite noItemSprite;
        [Space]
        [SerializeField] private Text overlapCounText;
        [SerializeField] public ItemMenuCellFlag cellFlag;
        [SerializeField] public string GunID = "-1";
        [SerializeField] public InVector2 ItemRelativeIndex;
        [SerializeField] public InVector2 StartCell;
        [SerializeField] public InVector2 MatrixIndex;
        [SerializeField] public int CurOverlapCount;
        [SerializeField] public InventoryItem Item;

        public Action<CellMouseData> onBeginDrag, onEndDrag, onDrag, onPointerClick, onPointerEnter, onPointerExit;
        /// <summary>
        /// Filled by OnBeginDrag and read by OnDrag, so OnDrag depends on it having been set at the
        /// start of the same drag.
        /// </summary>
        private List<ItemMenuCell> _cellsOfDragItem;

        public bool IsEmpty => Item == null;
        /// <summary>
        /// An item's start cell is the one at relative offset (0,0), and every empty cell reports
        /// false.
        /// </summary>
        public bool IsStartCell => IsEmpty ? false : (ItemRelativeIndex == InVector2.zero);
        public ItemMatrix ItemMatrix { get; set; }

        /// <summary>
        /// Falls back to the Image on the same GameObject when none is assigned, so background
        /// colouring still works.
        /// </summary>
        private void Awake()
        {
            if (!selfImage)
            {
                selfImage = GetComponent<Image>();
            }
        }
        /// <summary>
        /// Prepares the cell as one piece of a newly placed item. The stack count starts at 1, the
        /// sprite slice at itemRelativeIndex is shown, and the background takes the item's colour.
        /// A null _cellFlag clears the flag text instead of keeping the old one.
        /// </summary>
        public void FirstInsertToCell(InventoryItem _item, string _gunID, InVector2 itemRelativeIndex, InVector2 _startCell, ItemMenuCellFlag _cellFlag = null)
        {
            this.Item = _item;
            this.GunID = _gunID;
            this.ItemRelativeIndex = itemRelativeIndex;
            this.StartCell = _startCell;
            this.CurOverlapCount = 1;

            GetFrom(_item, itemRelativeIndex);
            SetBGColor(_item.InvBackGroundColor);
            this.cellFlag.CopyFrom(_cellFlag);
        }
        public void SetOverlapCount(int _count)
        {
            CurOverlapCount = _count;
            // With no item, the maximum is taken as 1, which blanks the text.
            SetOverlapCountText(CurOverlapCount, Item ? Item.OverlapCount : 1);
        }
        /// <summary>
        /// Returns the cell to empty. ItemMatrix must already be assigned, because this reads the
        /// matrix's default background colour.
        /// </summary>
        public void ResetCell()
        {
            SetSpriteImage(noItemSprite);
            SetOverlapCountText(0);
            SetBGColor(ItemMatrix.DefCellPrefabBGColor);

            this.Item = null;
            this.GunID = "-1";
            this.CurOverlapCount = 0;
            this.cellFlag.Reset();
        }
        public void GetFrom(InventoryItem item, InVector2 _relativeIndex)
        {
            // Each cell shows only the slice of the item image at its own offset, so the cell at
            // offset (1,0) asks GetSprite(1, 0).
            SetSpriteImage(item.GetSprite(_relativeIndex.x, _relativeIndex.y));
        }
        private void SetSpriteImage(Sprite _sprite)
        {
            if (spriteImage)
            {
                spriteImage.sprite = _sprite;
            }
        }
        public void SetOverlapCountText(int _current, int _max = 0)
        {
            if (!overlapCounText)
            {
                return;
            }
            // Counts are shown only for stackable items. Current 3 with max 5 shows "3", while max
            // 1 or the default 0 leaves the text blank.
            if (_max <= 1)
            {
                overlapCounText.text = "";
                return;
            }
            overlapCounText.text = _current.ToString();
        }
        public void OnBeginDrag(PointerEventData data)
        {
            if (!IsEmpty)
            {
                // Captures all cells of the item once at drag start, so each OnDrag can recolour
                // them without a new lookup.
                _cellsOfDragItem = ItemMatrix.GetCellsOfItem(StartCell);
            }
            if (onBeginDrag != null)
            {
                onBeginDrag?.Invoke(new CellMouseData(data, this));
            }
        }
        public void OnDrag(PointerEventData data)
        {
            // Empty cells get no drag colours, and with no onDrag listener the colours are not
            // changed either.
            if (!IsEmpty && onDrag != null)
            {
                onDrag?.Invoke(new CellMouseData(data, this));
                // GreenDrag is read after the callback has run, so a value the listener sets
                // during this call decides the colour.
                if (ItemMatrix.GreenDrag)
                {
                    SetBGColorOfItem(ItemMatrix.MatrixProps.DragProps.CanDropBackgroundColor, _cellsOfDragItem);
                }
                else
                {
                    SetBGColorOfItem(ItemMatrix.MatrixProps.DragProps.CannotDropBackgroundColor, _cellsOfDragItem);
                }
            }
        }
        public void OnEndDrag(PointerEventData data)
        {
            if (onEndDrag != null)
            {
                onEndDrag?.Invoke(new CellMouseData(data, this));
            }
        }
        public void OnPointerEnter(PointerEventData data)
        {
            // Cells not yet attached to a matrix ignore hover entirely, including the
            // onPointerEnter callback.
            if (ItemMatrix == null) return;
            if(Item && Item.ItemType == ItemType.RangedWeapon)
                GenSingleton<MainUI>.Instance.ItemViewerPrepare(Item.ItemID+GunID);

            // Hover highlighting is skipped while dragging or while the options menu is open, so
            // drag colours and option state are not overwritten.
            if (!ItemMatrix.IsDragging && !ItemMatrix.IsOptionMode)
            {
                if (!IsEmpty)
                {
                    // Highlights every cell of the item, not just the hovered one, by raising the
                    // alpha of the item's colour.
                    SetBGColorOfItem(Item.InvBackGroundColor +
                            new Color(0, 0, 0, ItemMatrix.MatrixProps.Highlight.HighlightAlphaIncrease), ItemMatrix.GetCellsOfItem(StartCell));
                    //Info Panel Update
                    ItemMatrix.SetItemInfoNName(Item.ItemName, Item.ItemInfo);
                }
                else
                {
                    SetBGColor(
                       ItemMatrix.DefCellPrefabBGColor + new Color(0, 0, 0, ItemMatrix.MatrixProps.Highlight.HighlightAlphaIncrease));
                }
            }
            if (onPointerEnter != null)
            {
                onPointerEnter?.Invoke(new CellMouseData(data, this));
            }
        }
        public void OnPointerClick(PointerEventData data)
        {
            // A cell with no matrix does not forward clicks to the callback.
            if(ItemMatrix == null) return;
            if (onPointerClick != null)
            {
                onPointerClick?.Invoke(new CellMouseData(data, this));
            }
        }
        public void OnPointerExit(PointerEventData data)
        {
            if (ItemMatrix == null) return;
            // Hides the item viewer, matching the prepare call made in OnPointerEnter for ranged
            // weapons.
            if(Item && Item.ItemType == ItemType.RangedWeapon)
                GenSingleton<MainUI>.Instance.ItemViewerActive(false);
            // Restores the plain colours under the same conditions in which OnPointerEnter applied
            // the highlight.
            if (!ItemMatrix.IsDragging && !ItemMatrix.IsOptionMode)
            {
                if (!IsEmpty)
                {
                    SetBGColorOfItem(
                           Item.InvBackGroundColor, ItemMatrix.GetCellsOfItem(StartCell));
                }
                else
                {
                    SetBGColor(
                       ItemMatrix.DefCellPrefabBGColor);
                }
            }


            if (onPointerExit != null)
            {
                onPointerExit?.Invoke(new CellMouseData(data, this));
            }
        }
        /// <summary>
        /// _itemCells must not be null. In this class it is either the list from
        /// ItemMatrix.GetCellsOfItem or the one cached at drag start.
        /// </summary>
        public void SetBGColorOfItem(Color _color, List<ItemMenuCell> _itemCells)
        {
            foreach (ItemMenuCell cell in _itemCells)
            {
                cell.SetBGColor(_color);
            }
        }
        public void SetBGColor(Color _color)
        {
            if (selfImage)
            {
                selfImage.color = _color;
            }
        }

    }

    [Serializable]
    public class ItemMenuCellFlag
    {
        [SerializeField] private Text flagText;

        public ItemMenuCellFlag(string _flagTextStr)
        {
            SetText(_flagTextStr);
        }

        public void Reset()
        {
            if (flagText)
            {
                flagText.text = "";
            }
        }

        public void CopyFrom(ItemMenuCellFlag _cellFlag)
        {
            // A null source, or a source without a label, clears this flag.
            SetText(_cellFlag != null && _cellFlag.flagText ? _cellFlag.flagText.text : "");
        }

        public void SetText(string _text)
        {
            if (flagText)
            {
                flagText.text = _text;
            }
        }
        public string GetText()
        {
            // Returns an empty string when no label is assigned, and that empty string is what the
            // save data then stores.
            return !flagText ? "" : flagText.text;
        }
    }
}
