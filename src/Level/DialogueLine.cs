/*
 * Serializable single dialogue line: an index into the campaign's Characters, a face index of 0 to
 * 2, an optional voice, and text chosen by GameManager.english.
 */
using UnityEngine;

using Assets.IntenseTPS.Scripts.Common;

/// This script is for story dialogue!
namespace Assets.IntenseTPS.Scripts.Level
{
	[System.Serializable]
    public class DialogueLine
    {
		public int CharacterID;
		[Range(0, 2)]
		public int FaceType;
		public AudioClip Voice;

		public string Eline;
		public string Cline;
		public string Line
		{
            get
			{ if (GameManager.english) { return Eline;
				} else { return Cline; } }
		}

	}
}
