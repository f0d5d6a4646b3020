/*
 * A mount point on a weapon that instantiates accepted part prefabs as its children and reports
 * their stats. Accepted IDs merge the Inspector list, an optional SelectPartData asset and extra
 * IDs held in ItemPrefabDictionary under that asset's name. SetPartWithWeight attaches general
 * parts and returns their recoil, weight and optional light, laser and animation components, while
 * SetRail attaches a sight.
 */
using UnityEngine;
using System.Collections.Generic;
using Assets.IntenseTPS.Scripts.Common;
using Assets.IntenseTPS.Scripts.Inventory;
namespace Assets.IntenseTPS.Scripts.Controllers.Humanoid.Gear.Weapon.RangedWeapons
{
    public class SelectivityPart : MonoBehaviour
    {
        public List<int> Acceptable;

        public SelectPartData partData;

        public List<int> acceptable
        { get
        {
            // Without partData, only the Inspector list is returned. The merged list is rebuilt on
            // each read.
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
        }

        [HideInInspector]
        public bool IsSilence(int PartID)
        {
            // Reads the flag from the dictionary prefab rather than an instance, and that prefab
            // must carry a RecoilReducer.
            return ItemPrefabDictionary.GetItemFromDictionary(PartID).gameObject.GetComponent<RecoilReducer>().isSilence;
        }

        public void SetPartWithWeight(int PartID,out float recoilReduce,out float weight,out FlashLight flashLight, out Laser laser,out AnimationChanger changer)
        {
            foreach (var item in acceptable)
            {
                // The first match returns at once, so each call creates at most one instance even
                // if an ID is listed twice.
                if (PartID == item)
                {
                    GameObject prefab = ItemPrefabDictionary.GetItemFromDictionary(PartID).gameObject;

                    GameObject ins = Instantiate(prefab, gameObject.transform);

                    var coll = ins.GetComponent<Collider>();
                    var rb = ins.GetComponent<Rigidbody>();
                    // The attached copy has its collider off and its rigidbody kinematic, so it
                    // neither collides nor falls away from the weapon.
                    if (coll) coll.enabled = false;
                    if (rb) rb.isKinematic = true;
                    var _rc = ins.GetComponent<RecoilReducer>();
                    // A part without a RecoilReducer reports zero recoil reduction and zero
                    // weight.
                    if(_rc)
                    {
                        recoilReduce = _rc.RecoilReduce;
                        weight = _rc.Weight;
                    }
                    else
                    {
                        recoilReduce = 0f;
                        weight = 0f;
                    }

                    var _ac = ins.GetComponent<AnimationChanger>();
                    if (_ac) changer = _ac;
                    else changer = null;
                    var _fl = ins.GetComponent<FlashLight>();
                    if (_fl) flashLight = _fl;
                    else flashLight = null;
                    var _ls = ins.GetComponent<Laser>();
                    if (_ls) laser = _ls;
                    else laser = null;
                    return;
                }
            }
            // An ID that is not accepted creates nothing and reports zeros and nulls.
            recoilReduce = 0f;
            weight = 0f;
            flashLight = null;
            laser = null;
            changer = null;
            return;
        }


        public void SetRail(int PartID, out Sight _sigh, out float weight, out int id)
        {
            foreach (var item in acceptable)
            {
                if (PartID == item)
                {
                    GameObject prefab = ItemPrefabDictionary.GetItemFromDictionary(PartID).gameObject;

                    GameObject ins = Instantiate(prefab, gameObject.transform);
                    // The prefab must carry a Sight, because its weight is read without a check.
                    var _sig = ins.GetComponent<Sight>();
                    _sigh = _sig;
                    weight = _sig.sightWeight;
                    id = PartID;
                    return;
                }
            }
            // An ID that is not accepted reports no sight, zero weight and id 0.
            _sigh = null;
            weight = 0f;
            id = 0;
        }
    }
}
