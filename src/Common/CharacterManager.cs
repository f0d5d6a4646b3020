using System.Collections.Generic;
using UnityEngine;

namespace Assets.IntenseTPS.Scripts.Common
{
    /// <summary>
    /// A playable character: its names, descriptions and colours for the menus, the save file of its
    /// inventory, and its optional details.
    /// </summary>
    public class CharacterManager : MonoBehaviour
    {
        public string characterCode;
        public string saveFileName;
        public string characterNameE;
        public string characterNameC;
        public string describeE;
        public string describeC;
        public string abilityDescribeE;
        public string abilityDescribeC;
        public Sprite characterIcon;
        public Sprite logo;
        public Color color = Color.white;
        public List<CharacterDetail> characterDetails = new List<CharacterDetail>();
        [Header("***hidden in first person sight view***")]
        public List<Renderer> fpsHiddenRenderers = new List<Renderer>();

        public string CharacterName
        {
            get
            {
                if (GameManager.english) return characterNameE;
                else return characterNameC;
            }
        }

        public string CharacterDescription
        {
            get
            {
                if (GameManager.english) return describeE;
                else return describeC;
            }
        }

        public string AbilityDescription
        {
            get
            {
                if (GameManager.english) return abilityDescribeE;
                else return abilityDescribeC;
            }
        }

        /// <summary>
        /// Shows detail i when _settings[i] is set.
        /// </summary>
        public void SetAllCharacterDetails(List<bool> _settings)
        {
            for (int i = 0; i < characterDetails.Count && i < _settings.Count; i++)
            {
                characterDetails[i].detailObject.SetActive(_settings[i]);
            }
        }

        public void SetAllCharacterDetailsDef()
        {
            foreach (CharacterDetail detail in characterDetails)
            {
                detail.detailObject.SetActive(detail.def);
            }
        }

        /// <summary>
        /// Hides the HUD and the guide line, which follow this character, before it goes away.
        /// </summary>
        public void ClearUi()
        {
            MainUI.ActiveHud(false);
            MainUI.Instance.ActiveTipLine(Vector3.zero, false);
        }

        /// <summary>
        /// Hides and stops the character while the player drives, and brings it back.
        /// </summary>
        public void DisEnablePlayer(bool _enable)
        {
            gameObject.SetActive(_enable);
        }

        public void Fps(bool _fps)
        {
            foreach (Renderer renderer in fpsHiddenRenderers)
            {
                renderer.enabled = !_fps;
            }
        }
    }
}
