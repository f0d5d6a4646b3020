using Assets.IntenseTPS.Scripts.Common;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.IntenseTPS.Scripts.UI
{
    /// <summary>
    /// One campaign in the main menu, with its saved position. Its buttons continue from the saved
    /// position or start the campaign again from its entrance.
    /// </summary>
    public class SaveTag : MonoBehaviour
    {
        public Image campaignImage;
        public Text campaignNameText;
        public Text campaignDescriptionText;
        public Text savedPosText;
        public Text saveDateText;
        public Button continueButton;
        public Button newGameButton;

        private string savedPosCode;
        private string newGameEntranceCode;

        /// <summary>
        /// Called once on each new tag; it also wires the two buttons.
        /// </summary>
        public void SetSaveTag(Sprite _image, string _name, string _description, string _savedPosCode, string _newGameEntranceCode, string _saveDate)
        {
            campaignImage.sprite = _image;
            campaignNameText.text = _name;
            campaignDescriptionText.text = _description;
            savedPosText.text = _savedPosCode;
            saveDateText.text = _saveDate;
            savedPosCode = _savedPosCode;
            newGameEntranceCode = _newGameEntranceCode;

            continueButton.onClick.AddListener(ContinueGame);
            newGameButton.onClick.AddListener(NewGame);
        }

        public void ContinueGame()
        {
            MainUI.Instance.LoadInStart(savedPosCode, false);
        }

        public void NewGame()
        {
            MainUI.Instance.LoadInStart(newGameEntranceCode, true);
        }
    }
}
