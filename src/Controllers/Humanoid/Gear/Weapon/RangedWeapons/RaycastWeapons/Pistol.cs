/*
 * Behaves exactly as Ak, including the empty-clip Hang state and the chamber-load reload check.
 */
namespace Assets.IntenseTPS.Scripts.Controllers.Humanoid.Gear.Weapon.RangedWeapons.RaycastWeapons
{
    public class Pistol : Ak
    {
    }
}
