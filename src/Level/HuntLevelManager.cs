/*
 * Level manager variant that registers itself with MainUI and caches the dialogue window and
 * status bar. It adds boss-fight, last-man dialogue and duel music fields; its StartLevel is
 * empty.
 */
using UnityEngine;
using Assets.IntenseTPS.Scripts.Common;


namespace Assets.IntenseTPS.Scripts.Level
{
    public class HuntLevelManager : LevelManager
    {
        public bool bossFight;
        public DialogueSequence LastManLine;


        public AudioClip DuelBgm;





        /// <summary>
        /// Does not call the base Awake, so only these three assignments run.
        /// </summary>
        protected override void Awake()
        {
            MainUI.Instance.levelManager = this;
            Lm = MainUI.Instance.dialogueWindow;
            StatusBar = MainUI.Instance.statusBar;
        }
        public override void StartLevel()
        {


        }


    }
}
