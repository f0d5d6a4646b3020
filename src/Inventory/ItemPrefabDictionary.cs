/*
 * Singleton registry that turns the serialized item and level-object prefab lists, plus prefabs
 * loaded from .eitem asset bundles, into static lookup tables keyed by ID, by item type and by
 * select-data group. ItemInitialize must run first, and in its order: mod prefabs are appended to
 * the lists before the tables are built from those lists. Because the tables are static, every
 * lookup method reads whatever the last build produced.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Assets.IntenseTPS.Scripts.Common;
using UnityEngine;
using System;

namespace Assets.IntenseTPS.Scripts.Inventory
{
    public class ItemPrefabDictionary : GenSingleton<ItemPrefabDictionary>
    {
       [SerializeField] [Header("Do not add scene items to this list (only prefabs)")]
        public List<InventoryItem> itemList;
       [SerializeField]
        public List<LevelObject> objList;

        [SerializeField]
        private List<ItemTypeBind> itemTypeBinds;

        /// <summary>
        /// These tables stay null until GenObjDictionary and GenerateDictionary run. A lookup on a
        /// null table throws inside the try blocks below, and the lookup returns null.
        /// </summary>
        public static Dictionary<int, LevelObject> levelObjDictionary;
       private static Dictionary<int, InventoryItem> itemDictionary;
        private static Dictionary<ItemType, List<int>> itemTypeDictionary;
        private static Dictionary<string, List<int>> selectData;


        public void ItemInitialize(List<string> steamPath)
        {
            LoadModsFile(steamPath);
            GenerateDictionary();
            GenObjDictionary();
        
        }

        /// <summary>
        /// Searches each existing directory recursively and skips missing paths. Every file whose
        /// name ends in .eitem is loaded as an AssetBundle, and MainUI.AddModNum(false) is called
        /// for each such file even when the bundle fails to load.
        /// </summary>
        void LoadModsFile(List<string> _steamPath)
        {
            foreach (var _path in _steamPath)
            {
	            
	            if (Directory.Exists(_path))
	            {
		            DirectoryInfo direction = new DirectoryInfo(_path);
		            FileInfo[] files = direction.GetFiles("*", SearchOption.AllDirectories);
		            for (int i = 0; i < files.Count(); i++)
		            {
			            if (files[i].Name.EndsWith(".eitem"))
			            {
				            var mod = AssetBundle.LoadFromFile(files[i].FullName);
				            if (mod)
				            {
					            LoadItemMod(mod, files[i].FullName);
				            }

				            MainUI.AddModNum(false);
			            }
		            }
	            }
            }
        }

        /// <summary>
        /// Each GameObject in the bundle goes to itemList if it has an InventoryItem, otherwise to
        /// objList if it has a LevelObject. An object with both is treated only as an item, and
        /// objects with neither are ignored.
        /// </summary>
        void LoadItemMod(AssetBundle _mod,string _path)
        {
            GameObject[] prefab = _mod.LoadAllAssets<GameObject>();
            foreach (var VARIABLE in prefab)
            {
                InventoryItem _milkItem = VARIABLE.GetComponent<InventoryItem>();
                LevelObject _levelObject = VARIABLE.GetComponent<LevelObject>();
                if (_milkItem)
                {
                    itemList.Add(_milkItem);
                }
                else if (_levelObject)
                {
                    objList.Add(_levelObject);
                    print("mod object add,named:"+_levelObject.ObjectNameE+" id:"+_levelObject.levelObjectId);
                }
            }
            
        }
        public List<ItemTypeBind> ItemTypeBinds { get { return itemTypeBinds; } }

        public static Dictionary<int, InventoryItem> ItemDictionary
        {
            get
            {
                // Outside play mode, each read rebuilds the tables from the current lists; in play
                // mode, the last build is returned unchanged.
                if (!Application.isPlaying)
                {
                    Instance.GenerateDictionary();
                    return itemDictionary;
                }

                return itemDictionary;
            }
        }

        public ItemTypeBind GetItemTypeBind(ItemType _itemType)
        {
            // Creates the list when it is absent so FirstOrDefault never runs on null. Returns the
            // first bind whose ItemType matches, or null when none does.
            if (itemTypeBinds == null) { itemTypeBinds = new List<ItemTypeBind>(); }
            return itemTypeBinds.FirstOrDefault(x => x.ItemType == _itemType);
        }

        /// <summary>
        /// A missing ID throws KeyNotFoundException inside the try, so the caller gets null and a
        /// log line instead of an exception.
        /// </summary>
        public static InventoryItem GetItemFromDictionary(int _id)
        {
            try
            {
                return ItemDictionary[_id];
            }
            catch (Exception)
            {
                Debug.Log("Item Not Found with this id: " + _id);
                return null;
            }
        }

        public static LevelObject GetObjFromDictionary(int _id)
        {
            try
            {
                return levelObjDictionary[_id];
            }
            catch (Exception)
            {
                Debug.Log("level obj Not Found with this id: " + _id);
                return null;
            }
        }

        /// <summary>
        /// Returns the IDs grouped under this select-data name, or null for an unknown or null name
        /// and before GenerateDictionary has run.
        /// </summary>
        public static List<int> GetAddedSelectData(string name)
        {
            try
            {
                return selectData[name];
            }
            catch (Exception)
            {
                return null;
            }
        }

        public static Dictionary<ItemType, List<int>> ItemTypeDictionary
        {
            get
            {
                if (!Application.isPlaying)
                {
                    Instance.GenerateDictionary();
                    return itemTypeDictionary;
                }

                return itemTypeDictionary;
            }
        }

        /// <summary>
        /// Rebuilds the level-object table from objList and skips null entries. When two objects
        /// share a levelObjectId, the first in list order wins and later ones only log a warning.
        /// </summary>
        public Dictionary<int,LevelObject> GenObjDictionary()
        {
            levelObjDictionary=new Dictionary<int, LevelObject>();
            foreach (var levelObject in objList)
            {
	            if (levelObject)
	            {
		            if (!levelObjDictionary.ContainsKey(levelObject.levelObjectId))
		            {
			            levelObjDictionary.Add(levelObject.levelObjectId,levelObject);
		            }
		            else
		            {
			            Debug.LogWarning(levelObject.ObjectNameE + " levelObj id:" + levelObject.levelObjectId + "occupied");
		            }
	            }
            }

            return levelObjDictionary;
        }
        public Dictionary<int, InventoryItem> GenerateDictionary()
        {
            // All three tables are replaced rather than cleared, so a rebuild drops anything added
            // by earlier runs.
            itemDictionary = new Dictionary<int, InventoryItem>();
            itemTypeDictionary = new Dictionary<ItemType, List<int>>();
            selectData = new Dictionary<string, List<int>>();
            // Distinct drops repeated references to the same prefab before IDs are checked.
            // Listing one prefab twice therefore raises no warning, while two different prefabs
            // with one ID do.
            foreach (InventoryItem item in itemList.Distinct().ToList<InventoryItem>())
            {
                if (item)
                {
                    if (!itemDictionary.ContainsKey(item.ItemID))
                    {
                        itemDictionary.Add(item.ItemID, item);
                    }
                    else
                    {
                        Debug.LogWarning(item.itemNameE + " id:" + item.ItemID + "occupied");
                        // A duplicate ID skips the rest of the loop, so the losing item is also
                        // left out of the type and select-data tables. Example: if A and B both
                        // have ID 5 and type X, the result is ItemDictionary {5: A} and the type X
                        // list [5].
                        continue;
                    }

                    if (!itemTypeDictionary.ContainsKey(item.ItemType))
                    {
                        itemTypeDictionary.Add(item.ItemType, new List<int>());
                    }

                    itemTypeDictionary[item.ItemType].Add(item.ItemID);

                    // An item whose select-data string is empty joins no group.
                    if (item.SeletData != "")
                    {
                        if (!selectData.ContainsKey(item.SeletData))
                        {
                            selectData.Add(item.SeletData, new List<int>());
                        }

                        selectData[item.SeletData].Add(item.ItemID);
                    }
                }
            }

            return itemDictionary;
        }
    }

}
