/*
 * Sets up a development session at Start by pointing item and mod initialization at the mods
 * folder under streaming assets, then flags the game as in development; nothing runs when loaded
 * is already set.
 */
using Assets.IntenseTPS.Scripts.Inventory;
using System.Collections.Generic;
using UnityEngine;
namespace Assets.IntenseTPS.Scripts.Common
{
    public class Dev : GenSingleton<Dev>
    {
        protected override void Awake()
        {

        }
        protected void Start()
        {
            if (!loaded)
            {
                print("dev start");
                List<string> mods = new List<string>();
                mods.Add(Application.streamingAssetsPath + "/mods/");
                // Items are initialized before mods, both from the same folder list.
                GenSingleton<ItemPrefabDictionary>.Instance.ItemInitialize(mods);
                GenSingleton<GameManager>.Instance.ModInitialize(mods);
                GameManager.inDev = true;
            }
            loaded = true;
        }

    }
}
