/*
 * Builds the character-selection panel. Start creates one GearTag for each GameManager character
 * prefab that has a CharacterManager, then restores the saved character. Every selection goes
 * through SeletGear: it stores the prefab in the static PlayerSlot._curPlayerPerf, fills the
 * description texts, creates one DetaiTag for each character detail and highlights the matching
 * tag. Detail on/off flags are kept in PlayerSlot._curDetailSetting, matched to details by index.
 * Visibility is controlled only through canvasGroup. OkButtno commits the choice, saves it
 * together with the achievement selection, and then spawns the player.
 */
using System.Collections.Generic;
using Assets.IntenseTPS.Scripts.Common;
using Assets.IntenseTPS.Scripts.Controllers.Humanoid.Gear.Weapon;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.IntenseTPS.Scripts.Level
{
    public class CharacterWindows : MonoBehaviour
    {
        public Color SeletColor;
        public Color GearColor;
        //describe
        public Text GearNameText;
        public Text GearDescribeText;
        public Text AbilityDescribeText;
        public Image SideIcon;
        public Sprite team1Icon;
        public Sprite team2Icon;
        public Sprite bothIcon;
        //detiasplane
        public Transform charactersDetailLsit;
        //gearplane
        public Transform charactersLsit;
        //tem
        public GameObject detaiPerfab;
        public GameObject gearTagPerfab;
        //button
        public GameObject colseButton;
        public GameObject showButton;
        [HideInInspector]
        public List<GearTag> GearTags;

        public CanvasGroup canvasGroup;

        public void Start()
        {
            GenerateGearTags();
            LoadCharacterFormSave();
        }
        /// <summary>
        /// 来自gamemanager，已经加载完毕
        /// </summary>
        public void GenerateGearTags()
        {
            // A prefab without a CharacterManager gets no tag, so GearTags can have fewer entries
            // than characters.
            foreach (GameObject perfab in GenSingleton<GameManager>.Instance.characters)
            {
                CharacterManager _charac = perfab.GetComponent<CharacterManager>();
                PlayerWeaponManager _weapon = perfab.GetComponent<PlayerWeaponManager>();
                if (_charac)
                {
                    var _gear = Instantiate(gearTagPerfab, charactersLsit).GetComponent<GearTag>();
                    GearTags.Add(_gear);
                    // The label joins the two name fields with "/".
                    _gear.SetGear(perfab, _charac.characterIcon, _charac.characterNameC + "/" + _charac.characterNameE, this);
                }
            }
        }
        /// <summary>
        /// 角色选择高亮
        /// </summary>
        public void SetGears()
        {
            foreach (GearTag _gear in GearTags)
            {
                // Matching is by prefab reference, so exactly the tag created for the current
                // prefab gets GearSelte(true).
                if (_gear.character == PlayerSlot._curPlayerPerf)
                {
                    _gear.GearSelte(true);
                }
                else
                {
                    _gear.GearSelte(false);
                }
            }
        }
        /// <summary>
        /// 选择但败返回，调用更新
        /// </summary>
        /// <param name="_character"></param>
        public void SeletGear(GameObject _character)
        {
            PlayerSlot._curPlayerPerf = _character;
            GenerateDescription(PlayerSlot._curPlayerPerf);
            SetGears();
            // The click sound plays only while the window is visible. Selections made while it is
            // hidden, for example from LoadCharacterFormSave before ShowWindow, are silent.
            if (canvasGroup.alpha != 0)
            {
                GenSingleton<MainUI>.Instance.DefaultSound(0);
            }
        }
        /// <summary>
        /// 生成描述器
        /// </summary>
        public void ShowDetailPlane(bool show)
        {
            Instantiate(detaiPerfab, charactersDetailLsit);
        }

        /// <summary>
        /// 更新描述器
        /// </summary>
        /// <param name="character"></param>
        public void GenerateDescription(GameObject character)
        {
            CharacterManager _charac = character.GetComponent<CharacterManager>();
            GearNameText.text = _charac.CharacterName;
            GearDescribeText.text = _charac.CharacterDescription;
            AbilityDescribeText.text = _charac.AbilityDescription;
            // When a character has no details, the method returns before the flag list is read or
            // changed.
            if (_charac.characterDetails.Count == 0)
                return;
            // An empty flag list is filled from each detail's def value. A non-empty list is
            // reused by position. For example, saved flags [true,false] give detail 0 on and
            // detail 1 off, whatever their defaults are.
            if (PlayerSlot._curDetailSetting.Count == 0)
            {
                for (int i = 0; i < _charac.characterDetails.Count; i++)
                {
                    CharacterDetail descri = _charac.characterDetails[i];
                    var _detai = Instantiate(detaiPerfab, charactersDetailLsit).GetComponent<DetaiTag>();
                    bool seletable = descri.def;
                    PlayerSlot._curDetailSetting.Add(seletable);
                    _detai.Initialize(seletable, descri.Name, descri.Description, i, this);
                }
            }
            else
            {
                for (int i = 0; i < _charac.characterDetails.Count; i++)
                {
                    CharacterDetail descri = _charac.characterDetails[i];
                    var _detai = Instantiate(detaiPerfab, charactersDetailLsit).GetComponent<DetaiTag>();
                    bool seletable = PlayerSlot._curDetailSetting[i];
                    _detai.Initialize(seletable, descri.Name, descri.Description, i, this);
                }
            }
        }
        /// <summary>
        /// 清除描述器
        /// </summary>
        public void ClearDetailPlane()
        {
            // The list is cleared in place. Because LoadCharacterFormSave shares this list object
            // with Settings, clearing it also empties the list Settings holds at that moment.
            PlayerSlot._curDetailSetting.Clear();
            if (charactersDetailLsit.childCount != 0)
            {
                // Destroy takes effect at the end of the frame, so childCount stays the same while
                // this loop runs and every child is queued.
                for (int i = 0; i < charactersDetailLsit.childCount; i++)
                    Destroy(charactersDetailLsit.GetChild(i).gameObject);
            }
        }/// <summary>
         /// 清除自定义部分和技能描述
         /// </summary>
        public void ClearDescription()
        {
            GearNameText.text = "";
            GearDescribeText.text = "";
            AbilityDescribeText.text = "";
        }
        /// <summary>
        /// The saves run before PlayerSpawn and LoadFileForPlayer, so the character code and detail
        /// flags are stored before the player is built from them.
        /// </summary>
        public void OkButtno()
        {
            CloseWindow();
            showButton.SetActive(false);
            SaveCharacter();
            GenSingleton<MainUI>.Instance.achievementWindow.SaveSelet();
            PlayerSlot.Instance.PlayerSpawn();
            PlayerSlot.Instance.LoadFileForPlayer();
            GameManager.FindAllMissionTagForACharacter(PlayerSlot._curPlayerCode);
            GameManager.ReloadPoltForLevel(false);
        }
        /// <summary>
        /// Hides the window but leaves showButton available to reopen it, and brings back the mod
        /// window.
        /// </summary>
        public void TempClose()
        {
            CloseWindow();
            showButton.SetActive(true);
            GenSingleton<MainUI>.Instance.modWindow.WindowShow();
        }
        public void ShowWindow(bool _canClose)
        {
            // The mod window is hidden while this one is open. When _canClose is false, the close
            // button is hidden, which forces a choice through OkButtno.
            GenSingleton<MainUI>.Instance.modWindow.WindowClose();
            colseButton.SetActive(_canClose);
            showButton.SetActive(false);
            canvasGroup.alpha = 1;
            canvasGroup.interactable = true;
            canvasGroup.blocksRaycasts = true;
        }
        public void CloseWindow()
        {
            canvasGroup.alpha = 0;
            canvasGroup.interactable = false;
            canvasGroup.blocksRaycasts = false;
        }
        /// <summary>
        /// 保存
        /// </summary>
        public void SaveCharacter()
        {
            // Settings receives a reference to the current flag list, not a copy.
            Settings.Instance.characterCode = PlayerSlot._curPlayerPerf.GetComponent<CharacterManager>().characterCode;
            Settings.Instance.characterDetailSetting = PlayerSlot._curDetailSetting;
            Settings.Instance.SaveToFile(true);
        }
        public void LoadCharacterFormSave()
        {
            ClearDetailPlane();
            ClearDescription();
            // Assigns the same List object, so later changes to the flags also change
            // Settings.Instance.characterDetailSetting.
            PlayerSlot._curDetailSetting = Settings.Instance.characterDetailSetting;
            foreach (GameObject perfab in GenSingleton<GameManager>.Instance.characters)
            {
                if (perfab.GetComponent<CharacterManager>().characterCode == Settings.Instance.characterCode)
                {
                    PlayerSlot._curPlayerPerf = perfab;
                    break;
                }
            }
            // The check only passes when no earlier selection was left in the static field. The
            // first character is then assigned without calling SeletGear, so no description,
            // details or highlight are built.
            if (PlayerSlot._curPlayerPerf == null)
            {
                Debug.LogWarning("没有" + Settings.Instance.characterCode + "此人物，请检查setting.txt文件是否被强行修改或者存在人物mod的移除");
                PlayerSlot._curPlayerPerf = GenSingleton<GameManager>.Instance.characters[0];
                return;
            }
            SeletGear(PlayerSlot._curPlayerPerf);
        }
    }

}
