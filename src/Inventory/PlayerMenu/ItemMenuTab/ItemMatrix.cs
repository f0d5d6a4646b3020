/*
 * Runs a grid inventory for a Unity UI. It builds cells under a GridLayoutGroup and keeps the
 * active ones in Matrix. Items can span several cells and carry a stack (overlap) count that is
 * mirrored on every cell they cover. Insertion first tops up unfilled stacks of the same item,
 * then opens new stacks in empty spaces the item fits. A drag lifts an item's cells out of Matrix
 * into dragItemHolder and later reinserts them at the hovered spot or near home. Clicks open
 * option popups whose listeners are kept per item ID in idActions. The inventory is saved and
 * loaded with BinaryFormatter through a binder that limits which types may be read, and the
 * constructor must build the grid before any other call uses Matrix.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;
using Assets.IntenseTPS.Scripts.Inventory.PlayerMenu.ItemMenuTab.ItemOptions.ScriptableOptions;
using Assets.IntenseTPS.Scripts.Inventory.PlayerMenu.ItemMenuTab.ItemOptions;
using System;

namespace Assets.IntenseTPS.Scripts.Inventory.PlayerMenu.ItemMenuTab
{
    public class ItemMatrix
    {
        #region Fields
        /// <summary>
        /// Configuration passed to the constructor; every layout, prefab and panel reference below
        /// is read from it.
        /// </summary>
        private ItemMatrixProps mProps;
        /// <summary>
        /// RectTransform of the grid content; cloned cells are parented to it so the layout group
        /// positions them.
        /// </summary>
        private Transform _contentRectTransform;
        /// <summary>
        /// Taken from the grid's cellSize.x only, so cells are treated as square when drag ghosts
        /// are sized and offset.
        /// </summary>
        private float cellSize;
        /// <summary>
        /// Height of one option popup, taken from the option prefab's sizeDelta.y, or 20 when no
        /// prefab is set; used to stack options vertically.
        /// </summary>
        private float optionHeight;
        /// <summary>
        /// Original cells of the dragged item, indexed [row][column] relative to its start cell;
        /// non-null exactly while a drag is in progress.
        /// </summary>
        private List<List<ItemMenuCell>> dragItemHolder;
        /// <summary>
        /// Offset of the grabbed cell from the item's start cell, e.g. grabbing (3,4) of an item
        /// starting at (2,3) gives (1,1).
        /// </summary>
        private InVector2 relDragBeginCellInd;
        /// <summary>
        /// Start cell where DropDrag first tries to place the dragged stack; it falls back to the
        /// item's original start when the hover spot cannot take it.
        /// </summary>
        private InVector2 lastTryDropCell;
        /// <summary>
        /// Last matrix cell hit during a drag, reused when a raycast hits no cell so the ghost
        /// stays where it was.
        /// </summary>
        private ItemMenuCell _cHvrCell;
        /// <summary>
        /// Popups currently shown; non-null means option mode, which blocks new drags and makes any
        /// cell click close the popups.
        /// </summary>
        private List<ItemOptionMono> visibleOptions;
        /// <summary>
        /// Top-right cell of the item whose options are open; passed to every option action.
        /// </summary>
        private ItemMenuCell optionSelectedCell;
        #endregion

        #region Properties
        public ItemMatrixProps MatrixProps { get { return mProps; } }
        /// <summary>
        /// Signature of the callback raised after cells are filled or a stack grows, giving the
        /// start cell and the bottom-right end cell.
        /// </summary>
        public delegate void ItemInsert(ItemMenuCell _cellHolder, InVector2 _startCell, InVector2 _endCell);
        /// <summary>
        /// Raised by InsertItemFromStartUnChecked after every insert; the constructor subscribes
        /// PrintOverlapCount to it.
        /// </summary>
        public ItemInsert OnItemInsert;
        public Action<Transform> OnPointerEnterCell;
        /// <summary>
        /// Holds only the active RowCount x ColumnCount cells, indexed [row][column]; the inactive
        /// filler clones are not stored here.
        /// </summary>
        public List<List<ItemMenuCell>> Matrix { get; private set; }

        public int RowCount { get; private set; }
        public int MaxRowCount { get; private set; }

        public int ColumnCount { get; private set; }
        public int MaxColumCount { get; private set; }
        public Color DefCellPrefabBGColor { get; private set; }

        public bool IsDragging { get { return dragItemHolder != null; } }
        /// <summary>
        /// Result of the last hover check: true when the dragged item can be inserted at the
        /// hovered start cell.
        /// </summary>
        public bool GreenDrag { get; private set; }
        public bool IsOptionMode { get { return visibleOptions != null; } }

        /// <summary>
        /// Option listeners keyed by item ID; an entry is created on the first listener and removed
        /// once its counters reach zero.
        /// </summary>
        private Dictionary<int, OptionActionType> idActions = new Dictionary<int, OptionActionType>();
        #endregion

        #region Constructors
        /// <summary>
        /// Reads cellSize, the default background colour and optionHeight before GenerateEmpty
        /// runs, hides the examine and drop/destroy panels, and subscribes PrintOverlapCount so
        /// each insert refreshes the stack text. Because GenerateEmpty destroys every child of the
        /// content, any cells already under it are replaced by the new grid.
        /// </summary>
        public ItemMatrix(ItemMatrixProps _props)
        {
            mProps = _props;
            _contentRectTransform = mProps.Content.GetComponent<RectTransform>();
            OnItemInsert += PrintOverlapCount;
            cellSize = mProps.Content.GetComponent<GridLayoutGroup>().cellSize.x;
            DefCellPrefabBGColor = mProps.CellPrefab && mProps.CellPrefab.GetComponent<Image>() ? mProps.CellPrefab.GetComponent<Image>().color : Color.black;
            optionHeight = mProps.ItemOptionProps.ItemOptionPrefab ? mProps.ItemOptionProps.ItemOptionPrefab.GetComponent<RectTransform>().sizeDelta.y : 20;
            if (mProps.ExaminePanel)
            {
                mProps.ExaminePanel.gameObject.SetActive(false);
            }
            if (mProps.DropDestroyPanel)
            {
                mProps.DropDestroyPanel.PanelAct(false);
            }
            GenerateEmpty();
        }
        #endregion

        #region GenerateEmptyMethods
        /// <summary>
        /// Rebuilds the grid from scratch: destroys existing children, works out the maximum and
        /// active sizes, and creates one child per grid position in row-major order.
        /// </summary>
        public void GenerateEmpty()
        {
            // GetComponentsInChildren includes the content itself, hence the check against it; the
            // tr test skips entries already destroyed with a parent earlier in the loop, since
            // Unity's overloaded operator reports destroyed objects as false.
            foreach (Transform tr in mProps.Content.transform.GetComponentsInChildren<Transform>())
            {
                if (tr && tr != mProps.Content.transform)
                {
                    GameObject.DestroyImmediate(tr.gameObject);
                }
            }



            int _maxRow, _maxColumn;
            // With a fixed column count the layout's constraintCount gives the columns and
            // MaxRowOrColumn the rows; with any other constraint the two roles are swapped.
            if (mProps.Content.constraint == GridLayoutGroup.Constraint.FixedColumnCount)
            {
                _maxRow = mProps.MaxRowOrColumn;
                _maxColumn = mProps.Content.constraintCount;
            }
            else
            {
                _maxRow = mProps.Content.constraintCount;
                _maxColumn = mProps.MaxRowOrColumn;
            }


            // Active size is clamped to the maximum, e.g. ActiveRowCount 6 with a maximum of 4
            // rows gives RowCount 4.
            RowCount = Mathf.Min(mProps.ActiveRowCount, _maxRow);
            ColumnCount = Mathf.Min(mProps.ActiveColumnCount, _maxColumn);
            MaxRowCount = _maxRow;
            MaxColumCount = _maxColumn;

            // Both weapon slots keep a back-reference to this matrix.
            mProps.secondaryWeaponSlot._matrix = this;
            mProps.primaryWeaponSlot._matrix = this;

            Matrix = new List<List<ItemMenuCell>>();

            // Example: maximum 3x4 and active 2x3 creates 12 children; rows 0-1, columns 0-2
            // become active cells in Matrix, and column 3 of those rows plus all of row 2 are
            // inactive placeholders that keep the grid's shape.
            for (int row = 0; row < MaxRowCount; row++)
            {
                if (row < RowCount) { Matrix.Add(new List<ItemMenuCell>()); }
                for (int column = 0; column < MaxColumCount; column++)
                {
                    if (row < RowCount && column < ColumnCount)
                    {
                        Matrix[row].Add(GetActiveClone(new InVector2(row, column)));
                    }
                    else
                    {
                        AddInActiveClone();
                    }
                }
            }
        }

        /// <summary>
        /// Returns one list entry per stacked unit, so a start cell holding 3 of an item adds that
        /// item 3 times; only start cells are read, so a multi-cell item is counted once per unit,
        /// not once per cell.
        /// </summary>
        public List<InventoryItem> GetItemsOfType(ItemType itemType)
        {
            List<InventoryItem> items = new List<InventoryItem>();
            for (int r = 0; r < RowCount; r++)
            {
                for (int c = 0; c < ColumnCount; c++)
                {
                    if (Matrix[r][c].IsStartCell && Matrix[r][c].Item.ItemType == itemType)
                    {
                        for (int i = 0; i < Matrix[r][c].CurOverlapCount; i++)
                        {
                            items.Add(Matrix[r][c].Item);
                        }
                    }
                }
            }

            return items;
        }

        /// <summary>
        /// Builds one string per stacked unit of each ranged weapon by appending the cell's GunID
        /// to the item ID.
        /// </summary>
        public List<string> GetGunIDOfMatrix()
        {
            List<string> items = new List<string>();
            for (int r = 0; r < RowCount; r++)
            {
                for (int c = 0; c < ColumnCount; c++)
                {
                    if (Matrix[r][c].IsStartCell && Matrix[r][c].Item.ItemType == ItemType.RangedWeapon)
                    {
                        for (int i = 0; i < Matrix[r][c].CurOverlapCount; i++)
                        {
                            items.Add(Matrix[r][c].Item.ItemID.ToString() + Matrix[r][c].GunID);
                        }
                    }
                }
            }

            return items;
        }

        /// <summary>
        /// Builds one "ID-1" string per stacked unit of each throwable; the string on the left
        /// makes the two chars append as text, e.g. ID 12 with stack 2 gives "12-1" twice.
        /// </summary>
        public List<string> GetThrowableOfMatrix()
        {
            List<string> items = new List<string>();
            for (int r = 0; r < RowCount; r++)
            {
                for (int c = 0; c < ColumnCount; c++)
                {
                    if (Matrix[r][c].IsStartCell && Matrix[r][c].Item.ItemType == ItemType.Throwable)
                    {
                        for (int i = 0; i < Matrix[r][c].CurOverlapCount; i++)
                        {
                            items.Add(Matrix[r][c].Item.ItemID.ToString() + '-' + '1');
                        }
                    }
                }
            }
            return items;
        }

        /// <summary>
        /// Returns the first start cell holding the ID in row-major order, or null when none does.
        /// </summary>
        public Aitem GetAitemOfMatrix(int ID)
        {
            Aitem aitem = new Aitem();
            for (int r = 0; r < RowCount; r++)
            {
                for (int c = 0; c < ColumnCount; c++)
                {
                    if (Matrix[r][c].IsStartCell && Matrix[r][c].Item.ItemID == ID)
                    {
                        aitem.IID = ID;
                        aitem.Startcell = new InVector2(r, c);
                        return aitem;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Sums stack counts over start cells, so an item split over stacks of 5 and 2 returns 7.
        /// </summary>
        public int GetItemCount(int _itemId)
        {
            int total = 0;
            for (int r = 0; r < RowCount; r++)
            {
                for (int c = 0; c < ColumnCount; c++)
                {
                    if (Matrix[r][c].IsStartCell && Matrix[r][c].Item && Matrix[r][c].Item.ItemID == _itemId)
                    {
                        total += Matrix[r][c].CurOverlapCount;
                    }
                }
            }

            return total;
        }

        /// <summary>
        /// Scans row-major from _startCell (the first row from its column, later rows from column
        /// 0) for start cells of the same item with room left, pairing each with its free room.
        /// Example: OverlapCount 10 and a stack of 7 yields 3. _getCount caps the results and
        /// _checkCount caps the cells visited, so passing 1 for both examines _startCell alone.
        /// </summary>
        List<KeyValuePair<InVector2, int>> GetAllEmptyOverlapsWithEmptyCount(InventoryItem _item, InVector2 _startCell, int _getCount = int.MaxValue, int _checkCount = int.MaxValue)
        {
            int getCount = 0;
            List<KeyValuePair<InVector2, int>> returnList = new List<KeyValuePair<InVector2, int>>();

            for (int r = _startCell.x; r < RowCount; r++)
            {
                for (int c = r == _startCell.x ? _startCell.y : 0; c < ColumnCount; c++)
                {
                    _checkCount--;
                    if (Matrix[r][c].IsStartCell && !Matrix[r][c].IsEmpty && Matrix[r][c].Item == _item &&
                        Matrix[r][c].CurOverlapCount < _item.OverlapCount)
                    {
                        returnList.Add(new KeyValuePair<InVector2, int>(new InVector2(r, c), _item.OverlapCount - Matrix[r][c].CurOverlapCount));
                        if (++getCount >= _getCount)
                        {
                            return returnList;
                        }
                        // Skips the rest of this item's cells in the current row, since they
                        // cannot be start cells.
                        c += _item.ColumnCount - 1;
                    }
                    if (_checkCount <= 0)
                    {
                        return returnList;
                    }
                }
            }

            return returnList;
        }

        /// <summary>
        /// Scans from _startCell in the same order as above for empty cells where the item's whole
        /// footprint lies inside the active grid and is empty. Adjacent results can overlap each
        /// other, which is why callers place only the first one and scan again.
        /// </summary>
        List<InVector2> GetAllEmptySpacesItemFits(InventoryItem _item, InVector2 _startCell, int _getCount = int.MaxValue, int _checkCount = int.MaxValue)
        {
            int getCount = 0;
            List<InVector2> returnList = new List<InVector2>();

            for (int r = _startCell.x; r < RowCount; r++)
            {
                for (int c = r == _startCell.x ? _startCell.y : 0; c < ColumnCount; c++)
                {
                    _checkCount--;
                    if (Matrix[r][c].IsEmpty && r + _item.RowCount - 1 < RowCount && c + _item.ColumnCount - 1 < ColumnCount)
                    {
                        bool foundNotEmpty = false;
                        for (int r1 = 0; r1 < _item.RowCount; r1++)
                        {
                            for (int c1 = 0; c1 < _item.ColumnCount; c1++)
                            {
                                if (!Matrix[r + r1][c + c1].IsEmpty)
                                {
                                    foundNotEmpty = true;
                                    break;
                                }
                                else if (r1 == _item.RowCount - 1 && c1 == _item.ColumnCount - 1)
                                {
                                    returnList.Add(new InVector2(r, c));
                                    if (++getCount >= _getCount)
                                    {
                                        return returnList;
                                    }
                                    break;
                                }
                            }

                            if (foundNotEmpty) { break; }
                        }
                    }
                    if (_checkCount <= 0)
                    {
                        return returnList;
                    }
                }
            }

            return returnList;
        }

        /// <summary>
        /// returns some items can be insert at least 1 , doesn't matter ho many items we can insert
        /// </summary>
        /// <param name="_itemId"></param>
        /// <param name="_startCell"></param>
        /// <returns></returns>
        public bool CanInsertAnyFromStart(int _itemId, InVector2 _startCell, int _getCount = int.MaxValue, int _checkCount = int.MaxValue)
        {
            // Looks the item up by ID; the ID must be in ItemPrefabDictionary for the check to
            // work on a real item.
            return CanInsertAnyFromStart(ItemPrefabDictionary.GetItemFromDictionary(_itemId), _startCell, _getCount, _checkCount);
        }

        /// <summary>
        /// True when at least one unit fits: either a partial stack of the same item or an empty
        /// space the footprint fits, both searched under the same limits.
        /// </summary>
        public bool CanInsertAnyFromStart(InventoryItem _item, InVector2 _startCell, int _getCount = int.MaxValue, int _checkCount = int.MaxValue)
        {
            if (GetAllEmptyOverlapsWithEmptyCount(_item, _startCell, _getCount, _checkCount).Count > 0) { return true; }
            return GetAllEmptySpacesItemFits(_item, _startCell, _getCount, _checkCount).Count > 0;
        }

        /// <summary>
        /// Inserts up to _insertCount units and returns how many did not fit.
        /// _tryGetEmptyOrOverlapCount is a budget of target positions reduced by each overlap
        /// scan's size, and _emptyOverlaps lets the recursive call reuse a scan it already made.
        /// Example with OverlapCount 5, 12 units and an empty grid: no stacks exist, so one unit
        /// opens a stack in the first fitting space, the rescan finds it with room 4, and the
        /// recursion fills it to 5, then opens the next stack, and so on until 0 remain or space
        /// runs out.
        /// </summary>
        public int TryInsertItemSequenced(InventoryItem _item, string _gunID, int _insertCount, InVector2 _startCell = default(InVector2), int _tryGetEmptyOrOverlapCount = int.MaxValue, int _checkCount = int.MaxValue, List<KeyValuePair<InVector2, int>> _emptyOverlaps = null, ItemMenuCellFlag _cellFlag = default)
        {
            if (_tryGetEmptyOrOverlapCount == 0 || _insertCount == 0) { return 0; }
            List<KeyValuePair<InVector2, int>> emptyOverlaps = _emptyOverlaps == null ? GetAllEmptyOverlapsWithEmptyCount(_item, _startCell, _tryGetEmptyOrOverlapCount, _checkCount) : _emptyOverlaps;
            _tryGetEmptyOrOverlapCount -= emptyOverlaps.Count;
            int curCount = _insertCount;
            List<KeyValuePair<InVector2, int>> usedKvs = new List<KeyValuePair<InVector2, int>>(); ;
            foreach (var kv in emptyOverlaps)
            {
                // Each partial stack takes the smaller of its free room and what is left, e.g.
                // room 3 with 2 left adds 2.
                int kvValue = kv.Value;
                if (kvValue > curCount)
                {
                    kvValue = curCount;
                }
                InsertItemFromStartUnChecked(_item, _gunID, kv.Key, kvValue, true);
                curCount -= kvValue;
                usedKvs.Add(kv);
                if (curCount <= 0) { break; }
            }
            #region Selocted
            if (curCount > 0 && _tryGetEmptyOrOverlapCount > 0)
            {
                foreach (var kv in usedKvs)
                {
                    emptyOverlaps.Remove(kv);
                }
                #region  Add New Ones
                // Only the first fitting space is used, and only one unit goes in; the following
                // rescan picks this new stack up as a partial stack, so the recursion fills the
                // rest of it before opening another.
                List<InVector2> allEmptySpaces = GetAllEmptySpacesItemFits(_item, _startCell, _tryGetEmptyOrOverlapCount, _checkCount);
                if (allEmptySpaces.Count > 0)
                {
                    InsertItemFromStartUnChecked(_item, _gunID, allEmptySpaces[0], 1, false, _cellFlag);
                    curCount--;
                    _tryGetEmptyOrOverlapCount = curCount == 0 ? _tryGetEmptyOrOverlapCount - 1 : _tryGetEmptyOrOverlapCount;
                    if (curCount > 0 && _tryGetEmptyOrOverlapCount > 0)
                    {
                        List<KeyValuePair<InVector2, int>> newOverlaps = GetAllEmptyOverlapsWithEmptyCount(_item, _startCell, _tryGetEmptyOrOverlapCount, _checkCount);
                        // Recurses only when a further stack or space exists; otherwise the
                        // remaining count is returned as left over.
                        if (newOverlaps.Count > 0 || GetAllEmptySpacesItemFits(_item, _startCell, _tryGetEmptyOrOverlapCount, _checkCount).Count > 0)
                        {
                            curCount = TryInsertItemSequenced(_item, _gunID, curCount, _startCell, _tryGetEmptyOrOverlapCount, _checkCount, newOverlaps);
                        }
                    }
                }
                #endregion
            }
            #endregion
            return curCount;
        }

        /// <summary>
        /// Writes an item into cells without checking bounds or occupancy, so callers must pass a
        /// start cell found by the scan methods above. A new placement resets each footprint cell
        /// and stores the item with its offset from the start; an overlap adds _insertCount to
        /// every footprint cell so all cells of the item keep the same count.
        /// </summary>
        void InsertItemFromStartUnChecked(InventoryItem _item, string _gunID, InVector2 _startCell, int _insertCount, bool _isOverlap, ItemMenuCellFlag _cellFlag = default)
        {
            InVector2 _endCell = new InVector2(_startCell.x + _item.RowCount - 1, _startCell.y + _item.ColumnCount - 1);
            if (!_isOverlap)
            {
                for (int r = _startCell.x; r <= _endCell.x; r++)
                {
                    for (int c = _startCell.y; c <= _endCell.y; c++)
                    {
                        Matrix[r][c].ResetCell();
                        Matrix[r][c].FirstInsertToCell(_item, _gunID, new InVector2(r - _startCell.x, c - _startCell.y), _startCell, _cellFlag);
                    }
                }
                // Lets listeners such as PrintOverlapCount refresh the stack text using the start
                // cell and the bottom-right end cell.
                if (OnItemInsert != null) { OnItemInsert(Matrix[_startCell.x][_startCell.y], _startCell, _endCell); }
            }
            else
            {
                for (int r = _startCell.x; r <= _endCell.x; r++)
                {
                    for (int c = _startCell.y; c <= _endCell.y; c++)
                    {
                        Matrix[r][c].SetOverlapCount(Matrix[r][c].CurOverlapCount + _insertCount);
                    }
                }
                if (OnItemInsert != null) { OnItemInsert(Matrix[_startCell.x][_startCell.y], _startCell, _endCell); }
            }
        }
        #endregion

        #region Destroy Methods
        /// <summary>
        /// Removes _count units from the stack at a start cell. Example: a stack of 5 with _count 2
        /// leaves 3 on every footprint cell; _count 5 or more resets them all to empty. Passing a
        /// cell that is not a start cell only logs.
        /// </summary>
        public void Destroy(InVector2 _startCellIndex, int _count)
        {
            if (!Matrix[_startCellIndex.x][_startCellIndex.y].IsStartCell)
            {
                Debug.Log("can't destroy, wrong index" + _startCellIndex.x + _startCellIndex.y);
                return;
            }
            ItemMenuCell _startCell = Matrix[_startCellIndex.x][_startCellIndex.y];
            InventoryItem _item = _startCell.Item;
            int newOverLapCount = _startCell.CurOverlapCount - _count;
            if (newOverLapCount > 0)
            {
                for (int r = 0; r < (_item.RowCount); r++)
                {
                    for (int c = 0; c < (_item.ColumnCount); c++)
                    {
                        Matrix[r + _startCellIndex.x][c + _startCellIndex.y].SetOverlapCount(newOverLapCount);
                    }
                }
            }
            else
            {
                for (int r = 0; r < _item.RowCount; r++)
                {
                    for (int c = 0; c < _item.ColumnCount; c++)
                    {
                        Matrix[r + _startCellIndex.x][c + _startCellIndex.y].ResetCell();
                    }
                }
            }
        }

        /// <summary>
        /// Collects all start cells of the ID first, then removes units from the smallest stacks
        /// first. Example: stacks of 2 and 5 with _destroyCount 4 clear the 2-stack and reduce the
        /// other to 3; the count is read before Destroy changes it.
        /// </summary>
        public void DestroyItem(int itemId, int _destroyCount = 1)
        {
            var items = new List<ItemMenuCell>();
            for (int r = 0; r < RowCount; r++)
            {
                for (int c = 0; c < ColumnCount; c++)
                {
                    if (Matrix[r][c].IsStartCell && Matrix[r][c].Item.ItemID == itemId)
                    {
                        items.Add(Matrix[r][c]);
                    }
                }
            }
            foreach (ItemMenuCell _cell in items.OrderBy(x => x.CurOverlapCount))
            {
                int stackCount = _cell.CurOverlapCount;
                Destroy(_cell.MatrixIndex, _destroyCount);
                _destroyCount -= stackCount;
                if (_destroyCount <= 0) { break; }
            }
        }
        /// <summary>
        /// Destroys each stack whole; once a start cell is cleared its other cells are reset as
        /// well, so later iterations skip them.
        /// </summary>
        public void ClearInventory()
        {
            for (int r = 0; r < RowCount; r++)
            {
                for (int c = 0; c < ColumnCount; c++)
                {
                    if (Matrix[r][c].IsStartCell && Matrix[r][c].Item)
                    {
                        Destroy(Matrix[r][c].MatrixIndex, Matrix[r][c].CurOverlapCount);
                    }
                }
            }
        }
        #endregion

        #region HelperMethods
        /// <summary>
        /// Creates an empty active cell under the content and wires its pointer and drag events to
        /// this matrix; cells made as drag replacements are wired the same way.
        /// </summary>
        ItemMenuCell GetActiveClone(InVector2 _matrixIndex)
        {
            ItemMenuCell _invEnab;
            _invEnab = GameObject.Instantiate(mProps.CellPrefab, _contentRectTransform);
            _invEnab.ItemMatrix = this;
            _invEnab.ResetCell();
            _invEnab.MatrixIndex = _matrixIndex;

            _invEnab.onDrag += OnDragInvItem;
            _invEnab.onBeginDrag += OnBeginDragInvItem;
            _invEnab.onEndDrag += OnEndDragInvItem;
            _invEnab.onPointerEnter += OnPointerEnterInvItem;
            _invEnab.onPointerClick += OnPointerClickInvItem;
            _invEnab.onPointerExit += OnPointerExitInvItem;


            return _invEnab;
        }

        /// <summary>
        /// Swaps newCell into Matrix and into the old cell's sibling index so the layout group puts
        /// it in the same grid position; returns the displaced cell, which the caller must reparent
        /// or destroy.
        /// </summary>
        ItemMenuCell ReplaceCell(ItemMenuCell newCell, InVector2 cellIndex)
        {
            ItemMenuCell originalCell = Matrix[cellIndex.x][cellIndex.y];
            int ords = Matrix[cellIndex.x][cellIndex.y].transform.GetSiblingIndex();
            Matrix[cellIndex.x][cellIndex.y] = newCell;
            newCell.transform.SetParent(mProps.Content.transform, false);
            newCell.transform.SetSiblingIndex(ords);
            return originalCell;
        }

        /// <summary>
        /// Expects the item's start cell, since the footprint is read from there down and right; an
        /// empty cell yields an empty list.
        /// </summary>
        public List<ItemMenuCell> GetCellsOfItem(InVector2 _startCell)
        {
            List<ItemMenuCell> _returnCells = new List<ItemMenuCell>();
            if (Matrix[_startCell.x][_startCell.y].IsEmpty) { return _returnCells; }
            InventoryItem _item = Matrix[_startCell.x][_startCell.y].Item;
            for (int r = 0; r < _item.RowCount; r++)
            {
                for (int c = 0; c < _item.ColumnCount; c++)
                {
                    _returnCells.Add(Matrix[_startCell.x + r][_startCell.y + c]);
                }
            }
            return _returnCells;
        }

        /// <summary>
        /// Placeholder filling an unused grid position; it is not stored in Matrix and gets no
        /// event handlers.
        /// </summary>
        void AddInActiveClone()
        {
            GameObject.Instantiate(mProps.InActivePrefab, _contentRectTransform);
        }

        /// <summary>
        /// Shows the stack as current against maximum on the item's bottom-right cell.
        /// </summary>
        void PrintOverlapCount(ItemMenuCell _cellHolder, InVector2 _startCell, InVector2 _endCell)
        {
            Matrix[_endCell.x][_endCell.y].SetOverlapCountText(_cellHolder.CurOverlapCount, _cellHolder.Item.OverlapCount);
        }

        /// <summary>
        /// Each text is written only when its reference is set in the info panel.
        /// </summary>
        public void SetItemInfoNName(string _name, string _info)
        {
            if (mProps.ItemInfoPanel.ItemNameText)
            {
                mProps.ItemInfoPanel.ItemNameText.text = _name;
            }
            if (mProps.ItemInfoPanel.ItemInfoText)
            {
                mProps.ItemInfoPanel.ItemInfoText.text = _info;
            }
        }

        /// <summary>
        /// Clears both texts; the arguments are not read.
        /// </summary>
        public void ResetItemInfoNName(string _name, string _info)
        {
            if (mProps.ItemInfoPanel.ItemNameText)
            {
                mProps.ItemInfoPanel.ItemNameText.text = "";
            }
            if (mProps.ItemInfoPanel.ItemInfoText)
            {
                mProps.ItemInfoPanel.ItemInfoText.text = "";
            }
        }

        /// <summary>
        /// True when _index1 lies inside the footprint of the item covering _itemCellIndex; either
        /// cell being empty gives false. The footprint is read from the item's StartCell, so any
        /// cell of the item may be passed.
        /// </summary>
        bool IsSameItemCell(InVector2 _itemCellIndex, InVector2 _index1)
        {
            if (Matrix[_itemCellIndex.x][_itemCellIndex.y].IsEmpty)
            {
                return false;
            }
            if (Matrix[_index1.x][_index1.y].IsEmpty)
            {
                return false;
            }
            foreach (var item in GetCellsOfItem(Matrix[_itemCellIndex.x][_itemCellIndex.y].StartCell))
            {
                if (item.MatrixIndex == _index1) { return true; }
            }
            return false;
        }

        /// <summary>
        /// Captures the current Matrix together with the character values into one save record and
        /// writes it through the static overload.
        /// </summary>
        public void SaveInventory(string saveFileName, float _recovery, float _health, string _primaryWeaponId, string _secondaryWeaponId, int _primaryCount, int _primaryAmmo, int _secondaryCount, int _secondaryAmmo)
        {
            ItemMenuSaveData _saveData = new ItemMenuSaveData(Matrix, _recovery, _health, _primaryWeaponId, _secondaryWeaponId, _primaryCount, _primaryAmmo, _secondaryCount, _secondaryAmmo);
            SaveInventory(saveFileName, _saveData);
        }

        /// <summary>
        /// Writes to streamingAssetsPath/characters_datas/&lt;name&gt;.esave; that folder must
        /// already exist, because File.Open throws when the directory is missing. A null record
        /// writes nothing.
        /// </summary>
        public static void SaveInventory(string saveFileName, ItemMenuSaveData _saveData)
        {
            if (_saveData == null) { return; }
            System.Runtime.Serialization.Formatters.Binary.BinaryFormatter bf = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
            var fileStr = Application.streamingAssetsPath + "/characters_datas/" + saveFileName + ".esave";
            System.IO.FileStream file = System.IO.File.Open(fileStr, System.IO.FileMode.OpenOrCreate);
            if (file != null)
            {
                bf.Serialize(file, _saveData);
                Debug.Log("Saved to " + fileStr);
                file.Close();
            }
            else { Debug.Log("Cant open file to save data"); }
        }

        /// <summary>
        /// Fills every out value from the save file and then adds the saved items into the current
        /// grid without clearing it first. With no file, the outputs get defaults and health is -1,
        /// a value the caller can test.
        /// </summary>
        public void LoadInventoryFromFile(string _fileName, out float _recovery, out float _health, out string _primaryWeaponId, out string _secondaryWeaponId, out int _primaryCount, out int _primaryAmmo, out int _secondaryCount, out int _secondaryAmmo)
        {
            ItemMenuSaveData _saveData = LoadGetInventorySaveData(_fileName);
            if (_saveData == null)
            {
                _recovery = 0;
                _health = -1;
                _primaryWeaponId = "";
                _secondaryWeaponId = "";
                _primaryCount = 0;
                _primaryAmmo = 0;
                _secondaryCount = 0;
                _secondaryAmmo = 0;
                return;
            }
            _recovery = _saveData.recoveryPoint;
            _health = _saveData.health;
            _primaryWeaponId = _saveData.primaryWeaponId;
            _secondaryWeaponId = _saveData.secondaryWeaponId;
            _primaryCount = _saveData.primaryAmmoCount;
            _primaryAmmo = _saveData.primaryAmmo;
            _secondaryCount = _saveData.secondaryAmmoCount;
            _secondaryAmmo = _saveData.secondaryAmmo;

            FillInventoryFromSaveData(_saveData);
        }
        /// <summary>
        /// Returns null when the file is missing. The binder is set before Deserialize so every
        /// type named in the stream passes through BindToType.
        /// </summary>
        public static ItemMenuSaveData LoadGetInventorySaveData(string loadFileName)
        {
            if (FileExists(loadFileName))
            {
                System.Runtime.Serialization.Formatters.Binary.BinaryFormatter bf = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
                bf.Binder = new SaveDataBinder();
                System.IO.FileStream file = System.IO.File.Open(Application.streamingAssetsPath + "/characters_datas/" + loadFileName + ".esave",
                    System.IO.FileMode.Open);
                ItemMenuSaveData _saveData = (ItemMenuSaveData)bf.Deserialize(file);
                file.Close();
                return _saveData;
            }
            Debug.Log("cant find load file");
            return null;
        }

        /// <summary>
        /// For each saved stack, checks only its exact saved start cell (limits 1 and 1) and then
        /// inserts the saved count from there with no budget, so units that do not fit flow into
        /// later cells. IDs missing from ItemPrefabDictionary are skipped.
        /// </summary>
        public void FillInventoryFromSaveData(ItemMenuSaveData _saveData)
        {
            if (_saveData == null) { return; }
            foreach (var saveItem in _saveData.savedStartCells)
            {
                var item = ItemPrefabDictionary.GetItemFromDictionary(saveItem.itemID);
                if (item && CanInsertAnyFromStart(item, saveItem.startCell, 1, 1))
                {
                    TryInsertItemSequenced(item, saveItem.gunid, saveItem.overlapCount, saveItem.startCell, int.MaxValue, int.MaxValue, null, new ItemMenuCellFlag(saveItem.flagText));
                }
            }
        }

        public static bool FileExists(string fileName)
        {
            if (System.IO.File.Exists(Application.streamingAssetsPath + "/characters_datas/" + fileName + ".esave")) { return true; }
            return false;
        }

        /// <summary>
        /// Resolves each type named in the stream and throws SerializationException for any type
        /// that cannot be resolved or is outside the allowed set.
        /// </summary>
        sealed class SaveDataBinder : System.Runtime.Serialization.SerializationBinder
        {
            public override Type BindToType(string assemblyName, string typeName)
            {
                Type type = Type.GetType(typeName + ", " + assemblyName);
                if (type == null || !IsAllowedType(type))
                {
                    throw new System.Runtime.Serialization.SerializationException("Type not allowed in save data: " + typeName);
                }
                return type;
            }

            /// <summary>
            /// Allows arrays of allowed elements; generic types from System.Collections.Generic,
            /// Nullable&lt;&gt; or the save data's own assembly when every type argument is
            /// allowed; string and System value types; and any type from ItemMenuSaveData's
            /// assembly. Example: List&lt;int&gt; passes, while a generic from another namespace is
            /// refused even if its arguments pass.
            /// </summary>
            static bool IsAllowedType(Type type)
            {
                if (type.IsArray) { return IsAllowedType(type.GetElementType()); }
                if (type.IsGenericType)
                {
                    Type definition = type.GetGenericTypeDefinition();
                    if (definition.Namespace != "System.Collections.Generic" && definition != typeof(Nullable<>)
                        && definition.Assembly != typeof(ItemMenuSaveData).Assembly) { return false; }
                    foreach (Type argument in type.GetGenericArguments())
                    {
                        if (!IsAllowedType(argument)) { return false; }
                    }
                    return true;
                }
                if (type == typeof(string) || (type.Namespace == "System" && type.IsValueType)) { return true; }
                return type.Assembly == typeof(ItemMenuSaveData).Assembly;
            }
        }
        #endregion


        #region ItemDragEvents
        /// <summary>
        /// Starts a drag unless the cell is empty or options are open. Each footprint cell is
        /// swapped out of Matrix for a fresh empty clone, so the item's old space counts as free
        /// while dragging. The original cells, still holding the item and count, are moved to the
        /// content's parent to act as the ghost, outside the layout group's control.
        /// </summary>
        void OnBeginDragInvItem(CellMouseData data)
        {
            if (data.Cell.IsEmpty || IsOptionMode) { return; }
            ItemMenuCell _curMenIC = Matrix[data.Cell.MatrixIndex.x][data.Cell.MatrixIndex.y];
            relDragBeginCellInd = data.Cell.MatrixIndex - _curMenIC.StartCell;
            dragItemHolder = new List<List<ItemMenuCell>>();
            for (int r = 0; r < _curMenIC.Item.RowCount; r++)
            {
                dragItemHolder.Add(new List<ItemMenuCell>());
                for (int c = 0; c < _curMenIC.Item.ColumnCount; c++)
                {
                    dragItemHolder[r].Add(ReplaceCell(GetActiveClone(new InVector2(_curMenIC.StartCell.x + r, _curMenIC.StartCell.y + c)),
                        new InVector2(_curMenIC.StartCell.x + r, _curMenIC.StartCell.y + c)));
                    RectTransform _dragRect = dragItemHolder[r][c].GetComponent<RectTransform>();
                    _dragRect.SetAsLastSibling();
                    _dragRect.SetParent(_contentRectTransform.parent);
                }
            }
            // The drop target starts at the item's own start cell, so a drop with no valid hover
            // puts it back where it was.
            lastTryDropCell = data.Cell.StartCell;
            _cHvrCell = data.Cell;
        }

        /// <summary>
        /// Raycasts with physics from the UI camera, so cells and slots need colliders on
        /// UiRayMask. A one-column ranged weapon is tested against the secondary slot and a wider
        /// one against the primary; if the slot's InSlot accepts it, the ghost is destroyed and the
        /// drag ends without reinserting. Otherwise the hovered matrix cell, or the last one when
        /// nothing is hit, drives TryDragToHoverCell.
        /// </summary>
        void OnDragInvItem(CellMouseData data)
        {
            if (data.Cell.Item == null || !IsDragging) { return; }
            RaycastHit[] hits = Physics.RaycastAll(mProps.DragProps.UiRayCamera.ScreenPointToRay(data.PointerEventData.position), Mathf.Infinity, mProps.DragProps.UiRayMask);
            if (data.Cell.Item.ItemType == ItemType.RangedWeapon)
            {
                if (data.Cell.Item.ColumnCount == 1)
                {
                    if (GetWeaponSlotHit(hits, data.Cell, mProps.secondaryWeaponSlot)) { QuckGun(); return; }
                }
                else
                {
                    if (GetWeaponSlotHit(hits, data.Cell, mProps.primaryWeaponSlot)) { QuckGun(); return; }
                }
            }
            ItemMenuCell _cell = GetCellMatrixHit(hits, this.Matrix);
            if (!_cell) { _cell = _cHvrCell; }
            _cHvrCell = _cell;
            if (_cell)
            {
                TryDragToHoverCell(_cell.MatrixIndex, true);
            }
        }

        /// <summary>
        /// Ends a drag by destroying the ghost cells without putting the item back into the grid;
        /// used after a weapon slot accepted it.
        /// </summary>
        void QuckGun()
        {
            for (int i = 0; i < dragItemHolder.Count; i++)
            {
                for (int i1 = 0; i1 < dragItemHolder[0].Count; i1++)
                {
                    GameObject.Destroy(dragItemHolder[i][i1].gameObject);
                }
            }
            dragItemHolder = null;
        }

        /// <summary>
        /// Runs one last drag update so the final pointer position sets the target, then drops; if
        /// that update moved the item to a weapon slot, DropDrag returns at once because the drag
        /// already ended.
        /// </summary>
        void OnEndDragInvItem(CellMouseData data)
        {
            OnDragInvItem(data);
            DropDrag();
        }

        /// <summary>
        /// Puts the dragged stack back. The first insert uses limits 1 and 1, so it tries only
        /// lastTryDropCell. Any leftover goes to a second insert that scans forward from the item's
        /// original start cell, the MatrixIndex the ghost cells still carry. Example: dropping 3 on
        /// a same-item stack at 4/5 tops it to 5, and the remaining 2 open a stack at the emptied
        /// home position.
        /// </summary>
        public void DropDrag()
        {
            if (!IsDragging) { return; }
            ItemMenuCell _cell = dragItemHolder[0][0];
            int _left = TryInsertItemSequenced(_cell.Item, _cell.GunID, _cell.CurOverlapCount, lastTryDropCell, 1, 1, null, _cell.cellFlag);
            TryInsertItemSequenced(_cell.Item, _cell.GunID, _left, _cell.MatrixIndex, 1, int.MaxValue, null, _cell.cellFlag);

            for (int i = 0; i < dragItemHolder.Count; i++)
            {
                for (int i1 = 0; i1 < dragItemHolder[0].Count; i1++)
                {
                    GameObject.Destroy(dragItemHolder[i][i1].gameObject);
                }
            }


            dragItemHolder = null;
        }

        /// <summary>
        /// Only the first hit on the slot's own RectTransform decides; the result is whatever that
        /// slot's InSlot returns for the item and GunID.
        /// </summary>
        static bool GetWeaponSlotHit(RaycastHit[] hits, ItemMenuCell _cell, WeaponSlot _weaponSlot)
        {
            foreach (var h in hits)
            {
                RectTransform fT = h.transform.GetComponent<RectTransform>();
                if (fT && _weaponSlot.GetComponent<RectTransform>() == fT)
                {
                    if (h.collider.GetComponent<WeaponSlot>().InSlot(_cell.Item, _cell.GunID))
                    {
                        return true;
                    }
                    return false;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns the ItemMenuCell on the first hit whose RectTransform belongs to a cell now in
        /// Matrix; ghost cells were taken out of Matrix, so hits on them are not matched.
        /// </summary>
        static ItemMenuCell GetCellMatrixHit(RaycastHit[] hits, List<List<ItemMenuCell>> _matrix)
        {
            if (hits == null || hits.Length < 1)
            {
                return null;
            }
            for (int r = 0; r < _matrix.Count; r++)
            {
                for (int c = 0; c < _matrix[0].Count; c++)
                {
                    foreach (var h in hits)
                    {
                        RectTransform fT = h.transform.GetComponent<RectTransform>();
                        if (fT && _matrix[r][c].GetComponent<RectTransform>() == fT)
                        {
                            return h.collider.GetComponent<ItemMenuCell>();
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Uses hover minus the grab offset as the candidate start cell. When the footprint would
        /// leave the grid and forceCheckRelativeCell is set, it retries every grab offset and keeps
        /// the first that fits. Example: a 2x2 item grabbed at (1,1) hovering (0,0) gives start
        /// (-1,-1), then offset (0,0) gives start (0,0). If no offset fits, the ghost does not move
        /// and the offset is left at the last one tried.
        /// </summary>
        bool TryDragToHoverCell(InVector2 hoverCellIndex, bool forceCheckRelativeCell = false)
        {
            InventoryItem draggedItem = dragItemHolder[0][0].Item;
            if (hoverCellIndex.x - relDragBeginCellInd.x < 0
            || hoverCellIndex.y - relDragBeginCellInd.y < 0
            || hoverCellIndex.x + draggedItem.RowCount - relDragBeginCellInd.x - 1 >= RowCount
            || hoverCellIndex.y + draggedItem.ColumnCount - relDragBeginCellInd.y - 1 >= ColumnCount)
            {
                if (forceCheckRelativeCell)
                {
                    for (int r = 0; r < draggedItem.RowCount; r++)
                    {
                        for (int c = 0; c < draggedItem.ColumnCount; c++)
                        {
                            relDragBeginCellInd = new InVector2(r, c);
                            if (TryDragToHoverCell(hoverCellIndex))
                                return true;
                        }
                    }
                }

                return false;
            }
            // Only the candidate cell itself is checked; when it cannot take the item, the target
            // reverts to the item's original start and GreenDrag turns false.
            if (CanInsertAnyFromStart(draggedItem, hoverCellIndex - relDragBeginCellInd, 1, 1))
            {
                lastTryDropCell = hoverCellIndex - relDragBeginCellInd;
                GreenDrag = true;
            }
            else
            {
                GreenDrag = false;
                lastTryDropCell = dragItemHolder[0][0].StartCell;
            }
            // Places the ghost at the candidate start cell's local position plus
            // DragItemPositionDist, laying cells one cellSize right per column and one cellSize
            // down per row.
            Vector3 newPos = Matrix[hoverCellIndex.x - relDragBeginCellInd.x][hoverCellIndex.y - relDragBeginCellInd.y].transform.localPosition;
            for (int r = 0; r < dragItemHolder.Count; r++)
            {
                for (int c = 0; c < dragItemHolder[0].Count; c++)
                {
                    dragItemHolder[r][c].GetComponent<RectTransform>().sizeDelta = new Vector2(cellSize, cellSize);
                    dragItemHolder[r][c].transform.localPosition = newPos + mProps.DragProps.DragItemPositionDist +
                        new Vector3(c * cellSize, -r * cellSize);
                }
            }
            return true;
        }
        #endregion

        #region Events
        /// <summary>
        /// Clicks are ignored while dragging. Otherwise a click opens options, and any click while
        /// they are open closes them instead, even on another cell.
        /// </summary>
        void OnPointerClickInvItem(CellMouseData data)
        {
            if (IsDragging) { return; }
            if (!IsOptionMode)
            {
                ShowOptions(data.Cell);
            }
            else
            {
                DestroyOptions();
            }
        }

        void OnPointerEnterInvItem(CellMouseData data)
        {
            if (OnPointerEnterCell != null)
            {
                OnPointerEnterCell(data.Cell.transform);
            }
        }

        void OnPointerExitInvItem(CellMouseData data)
        {

        }

        /// <summary>
        /// Option events act only while options are shown; each passes the popup's option clone and
        /// optionSelectedCell to the listeners for the selected item.
        /// </summary>
        void OnPointerEnterOption(ItemOptionMono _optionMono)
        {
            if (IsOptionMode)
            {
                _ = InvokeOptionAction(OptionActionType.ONPOINTERENTEROPTION, _optionMono.optionScriptableClone, optionSelectedCell);
            }
        }

        void OnPointerClickOption(ItemOptionMono _optionMono)
        {
            if (IsOptionMode)
            {
                // Listeners run before the popups are destroyed, because DestroyOptions clears
                // optionSelectedCell.
                _ = InvokeOptionAction(OptionActionType.ONCLICKOPTION, _optionMono.optionScriptableClone, optionSelectedCell);
                DestroyOptions();
            }
        }

        void OnPointerExitOption(ItemOptionMono _optionMono)
        {
            if (IsOptionMode)
            {
                _ = InvokeOptionAction(OptionActionType.ONPOINTEREXITOPTION, _optionMono.optionScriptableClone, optionSelectedCell);
            }
        }

        #region OptionsMethods
        /// <summary>
        /// Nothing opens for an empty cell, a missing option prefab or an item with no options.
        /// </summary>
        void ShowOptions(ItemMenuCell _cell)
        {
            if (_cell.IsEmpty || !mProps.ItemOptionProps.ItemOptionPrefab || _cell.Item.ItemOptions.Count == 0) { return; }
            // Popups are anchored half a cell up and right of the item's top-right cell, the start
            // row and last column.
            Vector3 worldStartPos = Matrix[_cell.StartCell.x][_cell.StartCell.y + _cell.Item.ColumnCount - 1].transform.localPosition;
            worldStartPos += new Vector3(cellSize / 2, cellSize / 2, 0);
            List<ScriptableOptionBase> _options = _cell.Item.ItemOptions.FindAll(x => x != null);
            int curOptionCount = 0;
            optionSelectedCell = Matrix[_cell.StartCell.x][_cell.StartCell.y + _cell.Item.ColumnCount - 1];
            foreach (var _optionScriptable in _options)
            {
                // Each option asset is cloned so Init works on a per-popup copy instead of the
                // shared asset.
                ScriptableOptionBase _optionCloneScriptable = GameObject.Instantiate(_optionScriptable);

                _optionCloneScriptable.Init(this, _cell.Item, optionSelectedCell);
                // A BEFORECREATE listener can set IsVisible false to hide an option; with no
                // listeners for the item ID the result is null and the option is shown.
                ItemOptionEventArgs created = InvokeOptionAction(OptionActionType.ONBEFORECREATEOPTION, _optionCloneScriptable, optionSelectedCell);
                if (created != null && !created.IsVisible)
                {
                    GameObject.Destroy(_optionCloneScriptable);
                    continue;
                }

                ItemOptionMono _optionMono = GameObject.Instantiate(mProps.ItemOptionProps.ItemOptionPrefab, _contentRectTransform);
                _optionMono.ItemMatrix = this;
                _optionMono.optionScriptableClone = _optionCloneScriptable;
                _optionMono.onPointerEnter += OnPointerEnterOption;
                _optionMono.onPointerClick += OnPointerClickOption;
                _optionMono.onPointerExit += OnPointerExitOption;
                RectTransform rT = _optionMono.GetComponent<RectTransform>();

                // curOptionCount counts only shown options, so hidden ones leave no gap; each
                // option sits OptionSpace + optionHeight below the one before. The position is set
                // in content space, and SetParent with worldPositionStays true keeps it on screen
                // after moving under the parent.
                rT.localPosition = worldStartPos - new Vector3(0, curOptionCount * (mProps.ItemOptionProps.OptionSpace + optionHeight));
                rT.SetParent(_contentRectTransform.parent, true);

                // Created on the first shown option, so if every option is hidden the matrix does
                // not enter option mode.
                if (visibleOptions == null)
                {
                    visibleOptions = new List<ItemOptionMono>();
                }
                visibleOptions.Add(_optionMono);
                _optionMono.PrintNameFromOption();

                _ = InvokeOptionAction(OptionActionType.ONAFTERCREATEOPTION, _optionCloneScriptable, optionSelectedCell);
                curOptionCount++;
            }
        }

        /// <summary>
        /// Destroys the popup objects and leaves option mode.
        /// </summary>
        public void DestroyOptions()
        {
            if (visibleOptions != null)
            {
                foreach (var _optionMono in visibleOptions)
                {
                    if (_optionMono)
                    {
                        GameObject.Destroy(_optionMono.gameObject);
                    }
                }
            }
            visibleOptions = null;
            optionSelectedCell = null;
        }

        /// <summary>
        /// Returns null when the cell is empty or its item ID has no listeners; otherwise invokes
        /// the delegate stored for the action type and returns the args so callers can read what
        /// listeners set.
        /// </summary>
        public ItemOptionEventArgs InvokeOptionAction(ushort _itemOptionActionType, ScriptableOptionBase _option, ItemMenuCell _cell)
        {
            if (_cell.IsEmpty || !idActions.ContainsKey(_cell.Item.ItemID)) { return null; }

            ItemOptionEventArgs _args = new ItemOptionEventArgs(_option, _cell.Item, _itemOptionActionType);
            idActions[_cell.Item.ItemID].actions[_itemOptionActionType](_args);
            return _args;
        }

        /// <summary>
        /// Creates the ID's entry on first use. ALLACTIONS adds the function to every type from 0
        /// up to actionTypeCount. Each add also raises that type's counter, so adding the same
        /// function twice needs two removals.
        /// </summary>
        public void AddItemOptionListener(int itemID, ushort optionActionType, Action<ItemOptionEventArgs> function)
        {
            if (!idActions.ContainsKey(itemID))
            {
                idActions.Add(itemID, new OptionActionType());
            }
            if (optionActionType == OptionActionType.ALLACTIONS)
            {
                for (ushort i = 0; i < OptionActionType.actionTypeCount; i++)
                {
                    AddItemOptionListener(itemID, i, function);
                }
            }
            else
            {
                idActions[itemID].actions[optionActionType] += function;
                idActions[itemID].actionListenerCounts[optionActionType]++;
            }
        }

        /// <summary>
        /// Registers for every item ID listed under the type; a type not in ItemTypeDictionary adds
        /// nothing.
        /// </summary>
        public void AddItemOptionListener(ItemType itemType, ushort optionActionType, Action<ItemOptionEventArgs> function)
        {
            if (ItemPrefabDictionary.ItemTypeDictionary.ContainsKey(itemType))
            {
                foreach (int item in ItemPrefabDictionary.ItemTypeDictionary[itemType])
                {
                    AddItemOptionListener(item, optionActionType, function);
                }
            }
        }

        public void RemoveItemOptionListener(int itemID, ushort optionActionType, Action<ItemOptionEventArgs> function)
        {
            // For ALLACTIONS only types whose invocation list holds the function are removed; the
            // loop re-checks the key because a removal can delete the ID's entry partway through.
            if (optionActionType == OptionActionType.ALLACTIONS)
            {
                for (ushort i = 0; i < OptionActionType.actionTypeCount && idActions.ContainsKey(itemID); i++)
                {
                    if (idActions[itemID].actions[i].GetInvocationList().Contains(function))
                    {
                        RemoveItemOptionListener(itemID, i, function);
                    }
                }
            }
            else
            {
                idActions[itemID].actions[optionActionType] -= function;
                idActions[itemID].actionListenerCounts[optionActionType]--;
                // The entry is dropped once counters 0 through 4 are all zero or below, so the
                // next InvokeOptionAction for this ID returns null.
                if (idActions[itemID].actionListenerCounts[0] <= 0
                    && idActions[itemID].actionListenerCounts[1] <= 0
                    && idActions[itemID].actionListenerCounts[2] <= 0
                    && idActions[itemID].actionListenerCounts[3] <= 0
                    && idActions[itemID].actionListenerCounts[4] <= 0)
                {
                    idActions.Remove(itemID);
                }
            }
        }

        /// <summary>
        /// The type is read from ItemTypeDictionary with no presence check here, unlike the add
        /// overload.
        /// </summary>
        public void RemoveItemOptionListener(ItemType itemType, ushort optionActionType, Action<ItemOptionEventArgs> function)
        {
            foreach (int item in ItemPrefabDictionary.ItemTypeDictionary[itemType])
            {
                RemoveItemOptionListener(item, optionActionType, function);
            }
        }
        #endregion

        #endregion
        /// <summary>
        /// ItemMatrix is not a MonoBehaviour, so this and the two methods below run only when an
        /// owning component forwards the calls; losing focus finishes any drag in progress.
        /// </summary>
        public void OnApplicationFocus(bool focus)
        {
            if (!focus)
            {
                DropDrag();
            }
        }

        public void OnEnable()
        {

        }
        /// <summary>
        /// Finishes a drag so the item goes back into the grid, and closes any open option popups.
        /// </summary>
        public void OnDisable()
        {
            if (IsDragging) { DropDrag(); }
            if (IsOptionMode) { DestroyOptions(); }
        }
    }
}
