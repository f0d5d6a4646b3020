/*
 * Holds dialogue playback state: DialogueLine entries, a DialogueWindow reference, a delay timer,
 * a counter, the current line index and text, and an active flag.
 */
using System.Collections.Generic;
using Assets.IntenseTPS.Scripts.Common;
using UnityEngine;

namespace Assets.IntenseTPS.Scripts.Level
{
    public class LinesManager : MonoBehaviour
    {
        int tempLine = -1;
        string tempText = "";
        private float delaytime = 0;
        public List<DialogueLine> DialogueLines;
        private int ocount = 0;
        private DialogueWindow Window;
        private bool onDialogue = false;
    }
}
