/*
 * Memory entry holding the agent's current ranged weapon game object, fixed at construction.
 */
using UnityEngine;

namespace Assets.IntenseTPS.Scripts.AI.AIMemInfos
{
    public class AIMemInfoCurrentRangedWeapon : AIMemInfo
    {
        public GameObject RangedWeaponGo { get; private set; }

        public AIMemInfoCurrentRangedWeapon(GameObject _w)
        {
            RangedWeaponGo = _w;
        }
    }
}
