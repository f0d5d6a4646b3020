/*
 * Declares a semi-automatic rifle type that adds nothing to RayCastWeaponBase.
 */
using Assets.IntenseTPS.Scripts.Common;
using UnityEngine;

namespace Assets.IntenseTPS.Scripts.Controllers.Humanoid.Gear.Weapon.RangedWeapons.RaycastWeapons
{
	public class SemiautoRifle:RayCastWeaponBase
	{

	}
}
