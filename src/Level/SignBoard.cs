/*
 * Sign showing one randomly chosen dialogue sequence per use, with optional music and tip sound;
 * uesed blocks repeats until InterReset clears it resetTime seconds later, or for good when reset
 * is false.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using Assets.IntenseTPS.Scripts.Common;

namespace Assets.IntenseTPS.Scripts.Level
{
    public class SignBoard : Interconvertible {

	  	public List<DialogueSequence> dialogueSequences;

		public bool reset = true;
		public float resetTime = 20;

		public override void Use()
		{
			if(dialogueSequences.Count == 0
               || uesed)
			{ return; }
            

			uesed = true;

            if (Bgm)
            {
				MainUI.Bgm(Bgm, false);
            }

			if (TipSound)
			{
				Instantiate(TipSound, gameObject.transform);
			}
			// The integer Range excludes its upper bound, giving an index from 0 to Count-1.
			int r = UnityEngine.Random.Range(0, dialogueSequences.Count);
			GenSingleton<MainUI>.Instance.dialogueWindow.ShowLine(dialogueSequences[r]);
            if (reset)
            {
                StartCoroutine(InterReset());
            }
		}

		public IEnumerator InterReset()
		{
			yield return new WaitForSeconds(resetTime);
			uesed = false;
		}
	}
}
