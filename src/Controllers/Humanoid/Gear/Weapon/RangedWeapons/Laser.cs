/*
 * Holds a line renderer and a prefab reference for a weapon laser, with no behaviour.
 */
using UnityEngine;
namespace Assets.IntenseTPS.Scripts.Controllers.Humanoid.Gear.Weapon.RangedWeapons
{
    public class Laser : MonoBehaviour
    {
        public LineRenderer laserRenderer;
        public GameObject laserHiePerfab;
    }
}
