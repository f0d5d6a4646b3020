/*
 * On player death it shows a fixed tip if one is set, then reloads the active scene by name after
 * five seconds of scaled game time.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

using Assets.IntenseTPS.Scripts.UI;

namespace Assets.IntenseTPS.Scripts.Level
   {
    public class LevelSeter : MonoBehaviour {

		public FixedTip fixedTip;
		public void OnPlayerDead() 
	  	{
			if (fixedTip)
			{
				fixedTip.Activate("满身疮痍");
			}
			StartCoroutine(RestartLevel ());
		}

		IEnumerator RestartLevel()
		{
			yield return new WaitForSeconds(5);
			Scene thisLevel = SceneManager.GetActiveScene ();

			SceneManager.LoadScene (thisLevel.name);
		}
	}
}
