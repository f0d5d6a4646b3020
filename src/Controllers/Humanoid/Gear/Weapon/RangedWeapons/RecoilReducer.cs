/*
 * Inspector data for a muzzle part: a silence flag, recoil reduction and weight.
 */
using UnityEngine;
namespace Assets.IntenseTPS.Scripts.Controllers.Humanoid.Gear.Weapon.RangedWeapons
{
    public class RecoilReducer : MonoBehaviour
    {
        public bool isSilence;
        public float RecoilReduce;
        public float Weight;

    }
}
