/*
 * A ScriptableObject asset, made from the asset menu, that holds a shared list of accepted item
 * IDs for parts to merge with their own.
 */
using Assets.IntenseTPS.Scripts.Common;
using System.Collections.Generic;
using UnityEngine;
namespace Assets.IntenseTPS.Scripts.Controllers.Humanoid.Gear.Weapon.RangedWeapons
{
    [CreateAssetMenu(fileName = "SelectPartData", menuName = "ScriptableObjects/SelectPartData", order = 1)]
    public class SelectPartData : ScriptableObjectCommon
    {
        [SerializeField]
        public List<int> Acceptable;
    }
}
