/*
 * Plays DialogueSequence assets one line at a time in a canvas group parented under pit1 or pit2,
 * using realtime coroutines so each line waits its own delay before the next one or the hide. A
 * sequence is playing while curSequence is set; an important sequence interrupts it, and any other
 * one goes into a single waiting slot that DisableWindow starts when the current sequence ends.
 * The visible/hidden state lives in the alpha and the on flag that Close sets.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using Assets.IntenseTPS.Scripts.Common;

/// This script is for story dialogue!
namespace Assets.IntenseTPS.Scripts.Level
{
    public class DialogueWindow : MonoBehaviour
    {
		public AudioClip DefSE;

		[Header("***Window***")]
		public Transform pit1, pit2;
		public CanvasGroup canvasGroup;
        public Text Name;
        public Text Line;
        public Image Face;
        public DialogueSequence logSequence;

        public float delaytimer = 0.1f;
        private DialogueSequence curSequence, inWaitsSequence;
        private int dialogueOder;
        private bool on = false, forceToPit1 = false;

        public void ShowSimpleLog(string _text, bool _import = false)
        {
			// Reuses the first line of the shared logSequence asset, so that asset must hold at
			// least one line.
			logSequence.dialogueSequence[0].Cline = _text;
			logSequence.dialogueSequence[0].Eline = _text;
			logSequence.important = _import;
			ShowLine(logSequence);
        }

		/// <summary>
		/// Null is ignored; StopAllCoroutines cancels the pending NextLine or DisableWindow of the
		/// old sequence, while a non-important call overwrites any sequence already waiting, so
		/// only the latest waits.
		/// </summary>
		public void ShowLine(DialogueSequence _sequence)
		{
            if (_sequence == null)
            { return; }
			if(null == curSequence || _sequence.important)
			{
                StopAllCoroutines();
				StartDialogue(_sequence);
			}
			else
			{
				inWaitsSequence = _sequence;
			}
            
		}

		void StartDialogue(DialogueSequence _se)
		{
			// Important sequences use pit2 unless ForceToPit1 has pinned the window to pit1; the
			// zero local position then snaps it onto the chosen anchor.
			if(_se.important && !forceToPit1)
			{
				canvasGroup.transform.SetParent(pit2);
			}
			else
			{
				canvasGroup.transform.SetParent(pit1);	
			}
			canvasGroup.transform.localPosition = new Vector3(0,0,0);


			curSequence = _se;
			dialogueOder = 0;
			if(_se.poltDialogue)
			{
				GameManager.SetPolt(_se.missionCode,_se.phasesCode);
			}
			if(_se.patchToUnlockId != -1)
			{
				GenSingleton<MainUI>.Instance.achievementWindow.UnlockAchievement(_se.patchToUnlockId);
			}
				
			// Reads element 0, so every sequence needs at least one line.
			ShowDialogue(_se.dialogueSequence[0]);
		}

		void ShowDialogue(DialogueLine _dl)
		{
            // Close(true) makes the window visible when a line arrives while it is hidden.
            if (!on)
            {
				Close(true);
			}
			Line.text = _dl.Line;

			// CharacterID must be a valid index into the campaign's Characters list.
			Character _cr = GenSingleton<GameManager>.Instance.campaign.Characters[_dl.CharacterID];

			if (_cr.CharacterName != "")
			{
				Name.text = _cr.CharacterName + ":";
			}
			else
			{
				Name.text = "";
			}
			

			// A FaceType outside 0 to 2 leaves the previous sprite in place.
			switch (_dl.FaceType)
			{
				case 0:
					Face.sprite = _cr.DefFace;
					break;
				case 1:
					Face.sprite = _cr.FaceType1;
					break;
				case 2:
					Face.sprite = _cr.FaceType2;
					break;
			}

			// Sound priority: the line's own voice, then the speaker's default, then the window's
			// DefSE.
			if(_dl.Voice)
			{
				MainUI.UiSound(_dl.Voice);
			}
			else if (_cr.DefSound)
			{
                
				MainUI.UiSound(_cr.DefSound);
                
			}
			else if(DefSE)
			{
				MainUI.UiSound(DefSE);
			}

			// Display time grows with text length: 20 characters with delaytimer 0.1 gives 3 + 2 =
			// 5 seconds.
			float t = 3 + _dl.Line.Length * delaytimer;
			dialogueOder++;
			if (curSequence.dialogueSequence.Count > dialogueOder)
			{
				StartCoroutine(NextLine(t, curSequence.dialogueSequence[dialogueOder]));
			}
			else
			{
				StartCoroutine(DisableWindow(t));
			}
		}

        public void ForceClear()
        {
            StopAllCoroutines();
			inWaitsSequence = null;
			curSequence = null;
			Close();
        }

		IEnumerator DisableWindow(float delay)
		{
			yield return new WaitForSecondsRealtime(delay);
            
			// Cleared before ShowLine so the waiting sequence starts at once instead of being
			// queued again.
			curSequence = null;
			if(inWaitsSequence != null)
			{
				ShowLine(inWaitsSequence);
				inWaitsSequence = null;
				yield break;
			}
			Close();
		}


		IEnumerator NextLine(float delay, DialogueLine _nextLine)
		{
			yield return new WaitForSecondsRealtime(delay);
			
			ShowDialogue(_nextLine);
		}
        public void ForceToPit1(bool _pit1 = true)
        {
            if (_pit1)
            {
				canvasGroup.transform.SetParent(pit1);
            }
            else
            { 
				canvasGroup.transform.SetParent(pit2);
            }
			canvasGroup.transform.localPosition = new Vector3(0, 0, 0);
			// Kept so later important sequences also stay on pit1.
			forceToPit1 = _pit1;
		}


		public void Close(bool _on = false)
		{
			if(_on)
			{
				canvasGroup.alpha = 1;
			}
			else
			{
				canvasGroup.alpha = 0;
			}
            on = _on;
		}
	}
}
