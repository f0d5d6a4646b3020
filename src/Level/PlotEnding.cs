/*
 * ScriptableObject asset for a story ending, created from the ScriptableObjects/PlotEnding asset
 * menu. endingName and endingText return the E or C field according to GameManager.english;
 * LevelManager.EndLevel passes the asset to the summary window with an image and music.
 */
using UnityEngine;

using Assets.IntenseTPS.Scripts.Common;
using Assets.IntenseTPS.Scripts.Other;

/// <note> 这是由文档创建菜单创建的</note>
/// ScritableObject Assets in unity;
namespace Assets.IntenseTPS.Scripts.Level
{
	[CreateAssetMenu(fileName = "PlotEnding", menuName = "ScriptableObjects/PlotEnding", order = 1)]
    public class PlotEnding : ScriptableObjectCommon
    {
        public string endingNameE;
        public string endingNameC;
        public string endingName
        {
            get { if (GameManager.english)
                { return endingNameE; }
                else
                { return endingNameC; }
            }
        }

        public string endingTextE;
        public string endingTextC;
        public string endingText
        {
            get
            {
                if (GameManager.english)
                { return endingTextE; }
                else
                { return endingTextC; }
            }
        }

        public Sprite endingImage;

        public AudioClip endingBgm;
	}
}
