/*
 * Concrete serializable clip type that holds RaycastProjectile rounds for raycast weapons.
 */
using System;

namespace Assets.IntenseTPS.Scripts.Controllers.Humanoid.Gear.Weapon.RangedWeapons.RaycastWeapons
{ 
    [Serializable]
    public class RayCastProjectileClip : Clip<RaycastProjectile>
    {
        
    }
}
