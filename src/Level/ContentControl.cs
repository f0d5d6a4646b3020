/*
 * Shows or hides a scene object according to the current mission's character list and plot phase.
 * In Awake each control, and each of its subControl children, registers once in the level
 * manager's poltObject list. The object then starts inactive when setTrue is set and active
 * otherwise. PoltReset later derives character eligibility from the mission's blacklist or
 * whitelist and phase eligibility from the phase array, then sets the object's state.
 */
using System.Collections.Generic;
using UnityEngine;
using Assets.IntenseTPS.Scripts.Common;


namespace Assets.IntenseTPS.Scripts.Level
{
    public class ContentControl : MonoBehaviour
    {
        /// <summary>
        /// When true the object is active only while both character and phase match; when false
        /// that result is inverted.
        /// </summary>
        public bool setTrue = true;
        public bool shutdownImmediate = true;
        /// <summary>
        /// When set, an ineligible character hides the object at once, regardless of setTrue or the
        /// phase.
        /// </summary>
        public bool completelyUnrelatedToOthers;

        public int missionCode;
        public List<int> phasesCodes;





        [Header("***son contentcon***")]
        public List<ContentControl> subControl;
        public bool isTarget;
        /// <summary>
        /// Prevents double registration, since a control can be added both from its own Awake and
        /// from a parent's subControl loop.
        /// </summary>
        private bool added;


        public void Awake()
        {
            AddToManager();

            if (!subControl.Count.Equals(0))
            {
                foreach(ContentControl c in subControl)
                {
                    c.AddToManager();
                }
            }

            gameObject.SetActive(!setTrue);
        }

        public void AddToManager()
        {
            if (!added)
            {
                MainUI.Instance.levelManager.poltObject.Add(this);
                added = true;
            }
        }
        public void PoltReset(bool _plotchange, int[] _p)
        {
            bool character = true;
            string code = PlayerSlot._curPlayerCode;
            // missionCode indexes both the game's mission list and the phase array _p.
            Mission mission = GameManager.Instance.missionsOfThisGame[missionCode];

            // On a blacklist mission the listed character codes are excluded; otherwise the list
            // holds the only codes allowed.
            if (mission.blacklist)
            {
                if (mission.characterCodes.Contains(code))
                {
                    character = false;
                }

            }
            else
            {

                if (!mission.characterCodes.Contains(code))
                {
                    character = false;
                }
            }



            if (!character && completelyUnrelatedToOthers)
            {
                gameObject.SetActive(false);
                return;
            }

            bool phase;
            if (_p == null)
            {
                phase = false;
            }
            else
            {
                // _p holds one phase per mission. For example, _p = {0, 2} with missionCode 1 and
                // phasesCodes {2, 3} gives phase true.
                phase = phasesCodes.Contains(_p[missionCode]);

            }

            // The state is written only when shutdownImmediate is set, when this is not a plot
            // change, or when both character and phase match. During a plot change with
            // shutdownImmediate off, an object that stops matching keeps its current state.
            if (shutdownImmediate || !_plotchange || character && phase)
            {
                if (setTrue)
                    gameObject.SetActive(character && phase);
                else
                    gameObject.SetActive(!(character && phase));
            }
        }
    }
}
