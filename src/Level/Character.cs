/*
 * Serializable data for one dialogue speaker: three face sprites chosen by a line's FaceType, a
 * fallback voice clip, and a name picked by GameManager.english.
 */
using UnityEngine;

using Assets.IntenseTPS.Scripts.Common;

/// This script is for story dialogue!
namespace Assets.IntenseTPS.Scripts.Level
{
	[System.Serializable]
    public class Character
    {
		public Sprite DefFace;
        public Sprite FaceType1;
        public Sprite FaceType2;
        public string NameE;
		public string NameC;
		public string CharacterName
		{
            get
			{ if (GameManager.english)
				{ return NameE; }
				else
				{
					return NameC;
				}
			}
		}
		public AudioClip DefSound;

	}
}
