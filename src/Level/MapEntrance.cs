/*
 * Map exit trigger. Use ignores calls while PlayerSlot.binding is set, or while in a car when
 * forCar is false; otherwise it marks itself used, saves with targetPosCode when save is set, and
 * has the level manager load that map.
 */
using System.Collections.Generic;
using UnityEngine;

using Assets.IntenseTPS.Scripts.Common;
using Assets.IntenseTPS.Scripts.Controllers.Humanoid.Gear.Weapon.RangedWeapons;
using Assets.IntenseTPS.Scripts.Inventory;

namespace Assets.IntenseTPS.Scripts.Level
{
    public class MapEntrance : Interconvertible {

        public string targetPosCode = "";

        public Transform spawnPoint;
        /// <summary>
        /// Matched against GameManager._targetEntranceName to pick the arrival spawn point.
        /// </summary>
        public string entranceName = "";
        public List<string> canGoMap;
        public bool forCar = true,
					save = true;

        public override void Use()
		{
      if (PlayerSlot.binding)
      { return; }

			if(PlayerSlot.inCar && !forCar)
			{
				return;
			}

			uesed = true;
			if (save)
			{
				GameManager.SaveGame(targetPosCode, true, false);
			}
			GenSingleton<MainUI>.Instance.levelManager.GoToNextMap(targetPosCode);

		}

	}

}
