/*
 * Inspector data for a weapon light, with colour, cookie texture, power, range and a cap
 * transform, and no behaviour.
 */
using UnityEngine;
namespace Assets.IntenseTPS.Scripts.Controllers.Humanoid.Gear.Weapon.RangedWeapons
{
    public class FlashLight : MonoBehaviour
    {
        public Color lightColor;
        public Texture cookie;
        public float power;
        public float range;
        public Transform lightCap;
    }
}
