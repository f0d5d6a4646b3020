/*
 * Fills and shows an end-of-game summary from a PlotEnding. Also declares Ending, a serializable
 * record whose name and text getters return the E field when GameManager.english is set and the C
 * field otherwise.
 */
using Assets.IntenseTPS.Scripts.Common;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.IntenseTPS.Scripts.Level
{
    public class SummarWindow:WindowBase
    {
        public Text ResultText;
        public Text ResultName;
       
        [Space]
        public Image image;
        public void SetEnding(PlotEnding _ending, bool _back) {
            
            ResultName.text = _ending.endingName;
            ResultText.text = _ending.endingText;
            // The image is replaced only when the ending has one; otherwise the sprite from the
            // previous showing stays.
            if (_ending.endingImage) {
                image.sprite = _ending.endingImage;
            }
            WindowShow();
            // With _back set, MainUI returns to the main menu right after the window is shown.
            if (_back)
            {
                GenSingleton<MainUI>.Instance.BackToMainMuen();
            }

            // Ending music is passed to MainUI.Bgm only when a clip is set; otherwise no music
            // call is made.
            if (_ending.endingBgm) {
                MainUI.Bgm(_ending.endingBgm,false);
            }

        }
    }

    [Serializable]
    public class Ending
    {
        public string endingNameE;
        public string endingNameC;
        public string endingTextE;
        public string endingTextC;
        public Sprite endingImage;
        public AudioClip endingBgm;
        public string endingName
        {
            get
            {
                if (GameManager.english)
                {
                    return endingNameE;
                }
                else
                {
                    return endingNameC;
                }
            }
        }

        public string endingText
        {
            get
            {
                if (GameManager.english)
                {
                    return endingTextE;
                }

                return endingTextC;
            }
        }
    }
}
