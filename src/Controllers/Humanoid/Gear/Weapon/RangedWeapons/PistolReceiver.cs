/*
 * Adds nothing to HandGuard and gives its fields a separate component type.
 */
using UnityEngine;
namespace Assets.IntenseTPS.Scripts.Controllers.Humanoid.Gear.Weapon.RangedWeapons
{
    public class PistolReceiver : HandGuard
    {
    }
}
