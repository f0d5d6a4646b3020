/*
 * Inspector data for a hand guard: its weight and recoil reduction, an optional flash light and
 * laser, and five SelectivityPart mount points for rails. It has no behaviour of its own.
 */
using UnityEngine;
namespace Assets.IntenseTPS.Scripts.Controllers.Humanoid.Gear.Weapon.RangedWeapons
{
    public class HandGuard : MonoBehaviour
    {
        public float Weight;
        public float RecoilReduce;
        public FlashLight flashLight;
        public Laser laser;
        public SelectivityPart OverrideMainRailP;
        public SelectivityPart URail;
        public SelectivityPart DRail;
        public SelectivityPart LRail;
        public SelectivityPart RRail;
    }
}
