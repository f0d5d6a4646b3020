using System.Collections;
using Assets.IntenseTPS.Scripts.Common;
using UnityEngine;

namespace Assets.IntenseTPS.Scripts.Inventory.PlayerMenu
{
    /// <summary>
    /// The pause menu, which is the main UI shown over the game, and the black screen that covers
    /// scene changes and respawns. Fades run on real time, so they finish while time is slowed.
    /// </summary>
    public class PauseMenu : MonoBehaviour
    {
        public CanvasGroup blackScreen;
        public float blindFadeTime = 0.5f;

        /// <summary>
        /// True while the black screen fades; the pause menu can't be opened or closed meanwhile.
        /// </summary>
        [HideInInspector] public bool update;

        /// <summary>
        /// True from Blind(true) until the screen has faded back in.
        /// </summary>
        [HideInInspector] public bool inblack;

        /// <summary>
        /// With ui false the game pauses or resumes without showing or hiding the menu.
        /// </summary>
        public void OpenPauseMenu(bool _open, bool _ui)
        {
            if (_ui)
            {
                MainUI.ActiveMainUI(_open);
            }
        }

        public void Blind(bool _on)
        {
            if (_on)
            {
                inblack = true;
            }
            StopAllCoroutines();
            StartCoroutine(Fade(_on));
        }

        private IEnumerator Fade(bool _on)
        {
            update = true;
            float target = _on ? 1 : 0;
            while (blackScreen.alpha != target)
            {
                blackScreen.alpha = Mathf.MoveTowards(blackScreen.alpha, target, Time.unscaledDeltaTime / blindFadeTime);
                yield return null;
            }
            blackScreen.blocksRaycasts = _on;
            inblack = _on;
            update = false;
        }
    }
}
