/*
 * Spawns the level object registered under levelObjId at this builder's position and rotation;
 * BuildLevel returns true when the id is missing and false on success.
 */
using UnityEngine;

using Assets.IntenseTPS.Scripts.Common;
using Assets.IntenseTPS.Scripts.Inventory;

namespace Assets.IntenseTPS.Scripts.Level
{
	public class LevelObjBuilder : MonoBehaviour
	{
		public int levelObjId = -1;

		public bool BuildLevel()
		{
			ItemPrefabDictionary.levelObjDictionary.TryGetValue(levelObjId, out LevelObject objPrefab);
			bool err;
			if(objPrefab)
			{
				Instantiate(objPrefab, transform.position,transform.rotation);
				err = false;
			}
			else
			{
				Debug.Log("level obj Not Found with this id: " + levelObjId);
				err = true;
			}
			return err;
		}

	}

}
