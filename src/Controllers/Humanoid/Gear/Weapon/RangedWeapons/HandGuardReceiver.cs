/*
 * Mounts a hand guard prefab under this object when its item ID is accepted. The accepted list is
 * built on each read. Without partData it is the Inspector list; otherwise that list is joined
 * through MainUI.ListUnion with the asset's list and with any extra IDs that ItemPrefabDictionary
 * holds under the asset's name.
 */
using UnityEngine;
using System.Collections.Generic;
using Assets.IntenseTPS.Scripts.Inventory;
using Assets.IntenseTPS.Scripts.Common;
namespace Assets.IntenseTPS.Scripts.Controllers.Humanoid.Gear.Weapon.RangedWeapons
{
    public class HandGuardReceiver : MonoBehaviour
    {
        public List<int> Acceptable;

        public SelectPartData partData;

        public List<int> acceptable
        {
            get
            {
                if (partData)
                {
                    List<int> part = partData.Acceptable;
                    part = MainUI.ListUnion(Acceptable, partData.Acceptable);
                    var adds = ItemPrefabDictionary.GetAddedSelectData(partData.name);
                    if (adds != null)
                    {
                        part = MainUI.ListUnion(adds, part);
                    }
                    return part;
                }
                else return Acceptable;
            }
            // The setter replaces only the Inspector list, so partData and the registered IDs are
            // still merged in on every later read.
            set => Acceptable = value;
        }

        [HideInInspector]
        public GameObject Part;

        /// <summary>
        /// The loop does not stop at a match, so an ID listed twice creates two copies and Part
        /// keeps the last. An unlisted ID creates nothing and leaves Part as it was.
        /// </summary>
        public void GetHandGuard(int HandGuardID)
        {
            foreach (var item in acceptable)
            {
                if (HandGuardID == item)
                {
                    GameObject go = ItemPrefabDictionary.GetItemFromDictionary(HandGuardID).gameObject;
                    Part = Instantiate(go, gameObject.transform);
                    var coll = Part.GetComponent<Collider>();
                    var rb = Part.GetComponent<Rigidbody>();
                    if (coll) coll.enabled = false;
                    if (rb) rb.isKinematic = true;
                }
            }
        }
    }
}
