/*
 * Serializable records for saving the item menu. ItemMenuSaveData captures health, recovery
 * points, both weapon IDs and the ammo values, together with one ItemMenuSaveStartCell per item
 * placed in the grid. Only start cells are turned into records, so an item covering several cells
 * is written once, with its ID, gun ID, stack count, start index and flag text. Aitem is a
 * separate serializable pair of an integer and a start cell.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.IntenseTPS.Scripts.Inventory.PlayerMenu.ItemMenuTab
{
    [Serializable]
    public class ItemMenuSaveStartCell
    {
        public int itemID;
        public string gunid;
        public int overlapCount;
        public InVector2 startCell;
        public string flagText;
        public ItemMenuSaveStartCell(int _itemID, string _gunid, int _overlapCount, InVector2 _startCell, string _flagText)
        {
            itemID = _itemID;
            overlapCount = _overlapCount;
            startCell = _startCell;
            flagText = _flagText;
            gunid = _gunid;
        }
    }
    [Serializable]
    public class ItemMenuSaveData
    {
        public float health = 100;
        public float recoveryPoint;
        public string primaryWeaponId = "";
        public string secondaryWeaponId = "";
        public int primaryAmmoCount;
        public int primaryAmmo;
        public int secondaryAmmoCount;
        public int secondaryAmmo;
        public List<ItemMenuSaveStartCell> savedStartCells;
        /// <summary>
        /// Recreates the list if deserialization left it null, but indexing an empty list still
        /// throws ArgumentOutOfRangeException.
        /// </summary>
        public ItemMenuSaveStartCell this[int i]
        {
            get
            {
                if(savedStartCells == null)
                {
                    savedStartCells = new List<ItemMenuSaveStartCell>();
                }
                return savedStartCells[i];
            }
            
        }
        public ItemMenuSaveData(List<List<ItemMenuCell>> _cellMatrix, float _recovery, float _health, string _primaryWeaponId, string _secondaryWeaponId, int _primaryCount, int _primaryAmmo, int _secondaryCount, int _secondaryAmmo)
        {
            primaryAmmoCount = _primaryCount;
            primaryAmmo = _primaryAmmo;
            secondaryAmmoCount = _secondaryCount;
            secondaryAmmo = _secondaryAmmo;
            health = _health;
            recoveryPoint = _recovery;
            primaryWeaponId = _primaryWeaponId;
            secondaryWeaponId = _secondaryWeaponId;
            savedStartCells = new List<ItemMenuSaveStartCell>();
            // A null matrix saves only the scalar values, with an empty item list.
            if (_cellMatrix == null) return;
            for(int row = 0; row < _cellMatrix.Count; row++)
            {
                // Every row is read up to the length of row 0, so each row must have at least that
                // many cells.
                for(int col = 0; col < _cellMatrix[0].Count; col++)
                {
                    ItemMenuCell cell = _cellMatrix[row][col];
                    // Non-start cells of multi-cell items are skipped, so a 2x2 item adds one
                    // record rather than four.
                    if(cell.IsStartCell && !cell.IsEmpty)
                        savedStartCells.Add(new ItemMenuSaveStartCell(
                            cell.Item.ItemID, cell.GunID, cell.CurOverlapCount, cell.StartCell, cell.cellFlag.GetText()));
                }
            }
        }


    }

    [Serializable]
    public class Aitem
    {
        public  int IID;
        public InVector2 Startcell;
    }
}
