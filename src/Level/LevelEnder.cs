/*
 * Ends the level when used. After the base one-shot effects, it hides the player's tip generator,
 * blinds the pause menu and passes ending to the level manager's GameOver.
 */
using UnityEngine;
using Assets.IntenseTPS.Scripts.Common;

namespace Assets.IntenseTPS.Scripts.Level
{
    public class LevelEnder : Interconvertible
    {
        public PlotEnding ending;
        public override void Use()
        {
            // Checked before base.Use, because base.Use sets uesed itself; the end sequence
            // therefore runs at most once.
            if (uesed)
            {
                return;
            }

            base.Use();


            uesed = true;
            PlayerSlot.Instance.tipGenerator.gameObject.SetActive(false);
            PlayerSlot.Instance.playerMenuEnabler.pauseMenu.Blind(true);
            MainUI.Instance.levelManager.GameOver(ending, true);
        }


    }
}
