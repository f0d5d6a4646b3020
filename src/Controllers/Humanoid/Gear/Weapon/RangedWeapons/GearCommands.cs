using Assets.IntenseTPS.Scripts.AI.AIMemInfos;
using UnityEngine;

namespace Assets.IntenseTPS.Scripts.Controllers.Humanoid.Gear.Weapon.RangedWeapons
{
	public class GearCommandAimWeapon : GearCommandBase<GearCommandAimWeapon> 
	{
		public AimType AimType { get; private set;}

		/// <summary>
		/// Gears the command aim weapon.
		/// </summary>
		/// <param name="_aimType">"ToggleAim" is supported for input except AI.PC does not control this command . it is used for very long aim by AI.</param>
		public GearCommandAimWeapon(AimType _aimType)
		{
			this.AimType = _aimType;
		
		}


	}


	public class GearCommandUnAimWeapon : GearCommandBase<GearCommandUnAimWeapon> 
	{



	}


	public class GearCommandFireWeapon :GearCommandBase<GearCommandFireWeapon>
	{

		/// <summary>
		/// fireSpeed can be ignored, meaning it will not check for fireSpeed which means will fire 
		/// always if its called.
		/// </summary>
		public bool IgnoreFireSpeed {get;set;}

	}


	public class GearCommandEnemyInfo : GearCommandBase<GearCommandEnemyInfo>
	{
		public  Assets.IntenseTPS.Scripts.AI.AIMemInfos.AIMemInfoEnemy EnemyInfo { get; private set; }


		public GearCommandEnemyInfo( Assets.IntenseTPS.Scripts.AI.AIMemInfos.AIMemInfoEnemy _enemyInfo)
		{
			this.EnemyInfo = _enemyInfo;

		}

	}


	public class GearCommandReloadWeapon : GearCommandBase<GearCommandReloadWeapon>
	{

		public int ProjectileHaveCount { get; private set;}
		public GameObject Projectile { get; private set;}

        public GearCommandReloadWeapon(int _projectileHaveCount, GameObject _projectile)
		{
			this.ProjectileHaveCount = _projectileHaveCount;
			this.Projectile = _projectile;
		}
	}


}
