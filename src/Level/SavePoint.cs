/*
 * Checkpoint: unless PlayerSlot.binding is set, Use plays the tip sound, may show a random
 * dialogue, saves, respawns the player here and re-arms after resetTime when reset is set.
 */
using UnityEngine;

using Assets.IntenseTPS.Scripts.Common;

namespace Assets.IntenseTPS.Scripts.Level
{
    public class SavePoint : SignBoard {
		
        public string entranceName = "";
        public Transform spawnPoint;

		public override void Use()
		{
            if (PlayerSlot.binding)
            {
                return;
            }

			uesed = true;

			if (TipSound)
			{
				Instantiate (TipSound, gameObject.transform);
			}

			int r = UnityEngine.Random.Range(0, dialogueSequences.Count);
            if(dialogueSequences.Count != 0)
            {                
			    GenSingleton<MainUI>.Instance.dialogueWindow.ShowLine(dialogueSequences[r]);
			}

			// The save key joins map and entrance: map "Town" and entrance "East" give
			// "Town-East".
			GameManager.SaveGame(GameManager._curMap + "-" + entranceName,true,false);
			GenSingleton<MainUI>.Instance.levelManager.ReloadPlayer(this);
			if(reset)
            {
                StartCoroutine(InterReset());
            }
		}


	}
}
