/*
 * Settings window that copies the values stored in Settings.Instance into its controls, the
 * post-processing profile, the screen and GameManager. It applies later control changes live
 * through its public callbacks and writes everything back with SaveValues. Key bindings are edited
 * in a cloned array, so no binding reaches Settings until SaveValues copies it back. Start relies
 * on Awake having fetched the post-processing settings, and within Start the resolution list and
 * key buttons are gathered before SetFormSave, which indexes both. Update also drives a vignette
 * flash that Hit starts.
 */
using System.Collections;
using System.Collections.Generic;
using Assets.IntenseTPS.Scripts.Common;
using Assets.IntenseTPS.Scripts.Controls;
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;
using UnityEngine.UI;

namespace Assets.IntenseTPS.Scripts.Level
{
    public class SettingWindow : WindowBase
    {
        public Dropdown resoultionDropdown;
        public Dropdown qualityDropdown;
        public Toggle motionBlurToggle;
        public Toggle windowModeToggle;
        public Slider TemperatureSlider;
        public Slider ContrastSlider;
        public Slider SaturationSlider;
        public Slider SensitivitySlider;
        public Slider ZoomInSensitivitySlider;
        public CanvasGroup KeyBindList;

        public UnityEngine.Rendering.PostProcessing.PostProcessVolume PPVolume;


        [Header("***sound ****")]
        public UnityEngine.Audio.AudioMixer audioMixer;
        public Slider maSlider;
        public Slider bgmSlider;
        public Slider enrSlider;
        public Slider seSlider;
        public Slider fsSlider;

        [Header("***diffculty***")]
        public Dropdown diffcultyDropdown;
        public GameObject diffculty0tip;
        public GameObject diffculty1tip;
        public GameObject diffculty2tip;

        /// <summary>
        /// Effect settings fetched from PPVolume's profile in Awake. The profile must contain all
        /// three effects, because Awake, SetFormSave and SaveValues use them without a null check.
        /// </summary>
        private Vignette _Vignette;

        private MotionBlur _MotionBlur;
        private ColorGrading _ColorGrading;

        public Color KeyBindColor;
        public Color KeyConflictColor;
        Color KeyDefColor;
        /// <summary>
        /// Resting vignette intensity read from the profile in Awake; the hit flash in Update
        /// decays back to this value.
        /// </summary>
        private float Vigintensity;

        /// <summary>
        /// The button waiting for a key press. It is non-null only between KeySetStart and
        /// ReBindAKey, and Update polls keys only while it is set.
        /// </summary>
        private KeyBindButton _tempKey;

        private Resolution[] resolutions;

        [HideInInspector]
        public UserInput userInput;

        /// <summary>
        /// True while the vignette is easing back after Hit.
        /// </summary>
        bool needUp2;

        /// <summary>
        /// Working copy of Settings.Instance.keyBinds, indexed by KeyBindButton.KeyId; the buttons
        /// display and edit this copy.
        /// </summary>
        private string[] _tempKeyBinds;
        KeyBindButton[] keyButtons;

        public override void Awake()
        {
            base.Awake();

            // TryGetSettings leaves the out field null when the profile has no such effect. The
            // Vignette's intensity is read immediately, so the profile must include a Vignette.
            PPVolume.profile.TryGetSettings(out _ColorGrading);

            PPVolume.profile.TryGetSettings(out _Vignette);
            Vigintensity = _Vignette.intensity.value;

            PPVolume.profile.TryGetSettings(out _MotionBlur);
        }

        private void Start()
        {
            ResolutionSync();
            // Buttons are collected from the key-bind list's children, and the first button's
            // Image colour becomes the normal label colour, so the list must hold at least one
            // button.
            keyButtons = KeyBindList.transform.GetComponentsInChildren<KeyBindButton>();
            KeyDefColor = keyButtons[0].GetComponent<Image>().color;
            SetFormSave();
            // Sliders hold sensitivity scaled by 100: a slider value of 150 sets
            // GameManager.mouseSensitivity to 1.5. This runs after SetFormSave so that it reads
            // the stored values.
            GameManager.mouseSensitivity = SensitivitySlider.value * 0.01f;
            GameManager.mouseSensitivityZoomIn = ZoomInSensitivitySlider.value * 0.01f;
        }

        /// <summary>
        /// Relabels every button from _tempKeyBinds, using the conflict colour and a conflict
        /// suffix when another button shares its key.
        /// </summary>
        public void ResetKeyButtons()
        {
            for (int i = 0; i < keyButtons.Length; i++)
            {
                if (!CheckButtonConflict(i))
                {
                    keyButtons[i].uiChang(KeyDefColor, _tempKeyBinds[keyButtons[i].KeyId]);
                }
                else//如果冲突
                {
                    keyButtons[i].uiChang(KeyConflictColor, _tempKeyBinds[keyButtons[i].KeyId] + "（冲突/conflict）");
                }
            }
        }


        /// <summary>
        /// _id is an index into keyButtons, not a KeyId. Returns true as soon as any other button
        /// maps to the same key string. For example, if buttons 0 and 2 are both bound to Space,
        /// each reports a conflict, so both are flagged.
        /// </summary>
        public bool CheckButtonConflict(int _id)
        {

            for (int i = 0; i < keyButtons.Length; i++)
            {
                if (i != _id && _tempKeyBinds[keyButtons[_id].KeyId] == _tempKeyBinds[keyButtons[i].KeyId])
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 设置按键
        /// </summary>
        /// <param name="_button"></param>
        public void KeySetStart(KeyBindButton _button)
        {
            _tempKey = _button;
            _tempKey.uiChang(KeyBindColor, "请按键/press key");
            // Raycasts on the window's canvasGroup are blocked while waiting, so the click that
            // started the rebind cannot press another button; BindWait restores them.
            canvasGroup.blocksRaycasts = false;
        }

        /// <summary>
        /// 按下相应的按键以设置相应的键位
        /// </summary>
        /// <param name="_keyname"></param>
        public void ReBindAKey(string _keyname)
        {
            // The key is written even when another button already uses it; ResetKeyButtons then
            // marks the clash rather than refusing the binding.
            _tempKeyBinds[_tempKey.KeyId] = _keyname;
            _tempKey = null;
            ResetKeyButtons();
            StartCoroutine(BindWait());
        }
        public override void Update()
        {
            base.Update();
            // Input.anyKeyDown is checked first so DefinedControls.allKey is scanned only on
            // frames with a press; the first key in that list that was pressed this frame wins.
            if (_tempKey != null && Input.anyKeyDown)
            {
                foreach (var key in DefinedControls.allKey)
                {
                    if (Input.GetKeyDown(key))
                    {
                        ReBindAKey(key);
                        break;
                    }
                }
            }

            if (_Vignette)
            {
                // Lerp with t = deltaTime moves intensity by that fraction of the remaining gap
                // each frame, about 1/60 of the gap at 60 fps.
                if (needUp2)
                {
                    _Vignette.intensity.value = Mathf.Lerp(_Vignette.intensity.value, Vigintensity, 1 * Time.deltaTime);

                }
                // This check runs every frame, so any intensity below the resting value + 0.01
                // snaps to the resting value. With a rest of 0.3, the flash from 1 ends once
                // intensity drops under 0.31.
                if (_Vignette.intensity.value < Vigintensity + 0.01f)
                {
                    needUp2 = false;
                    _Vignette.intensity.value = Vigintensity;
                }

            }


        }
        /// <summary>
        /// 等待500毫秒以解决上一个bug，在按下按钮的瞬间会触发设置按钮，造成按下按钮后无法设置按键。
        /// </summary>
        /// <returns></returns>
        private IEnumerator BindWait()
        {
            // Real time is used so the delay still elapses when Time.timeScale is 0.
            yield return new WaitForSecondsRealtime(0.5f);
            canvasGroup.blocksRaycasts = true;
        }

        /// <summary>
        /// Starts the flash at full intensity; Update then eases it back to the resting value.
        /// </summary>
        public void Hit()
        {
            needUp2 = true;
            _Vignette.intensity.value = 1f;

        }
        /// <summary>
        /// Rebuilds the dropdown from Screen.resolutions with labels such as "1920*1080  60Hz". It
        /// then selects and applies the saved index, or the last entry when the saved index is past
        /// the end of this display's list.
        /// </summary>
        void ResolutionSync()
        {
            resoultionDropdown.ClearOptions();
            List<string> options = new List<string>();
            resolutions = Screen.resolutions;
            for (int i = 0; i < resolutions.Length; i++)
            {
                string option = resolutions[i].width + "*" + resolutions[i].height + "  " + resolutions[i].refreshRate + "Hz";
                options.Add(option);
            }
            resoultionDropdown.AddOptions(options);
            resoultionDropdown.RefreshShownValue();
            if (Assets.IntenseTPS.Scripts.Common.Settings.Instance.resolutionIndex < resolutions.Length)
            {
                resoultionDropdown.value = Assets.IntenseTPS.Scripts.Common.Settings.Instance.resolutionIndex;

                SetResolution(Assets.IntenseTPS.Scripts.Common.Settings.Instance.resolutionIndex);
            }
            else//处理缓存记录溢出
            {
                resoultionDropdown.value = resolutions.Length - 1;

                SetResolution(resolutions.Length - 1);
            }


        }
        public void TemperatureChange(float _value)
        {
            if (_ColorGrading)
                _ColorGrading.temperature.value = _value;
        }
        public void ContrastChange(float _value)
        {
            if (_ColorGrading)
            {
                _ColorGrading.contrast.value = _value;
            }
        }
        public void SaturationChange(float _value)
        {
            if (_ColorGrading)
            {
                _ColorGrading.saturation.value = _value;
            }
        }

        public void MotionBlur(bool _on)
        {
            if (_MotionBlur)
            {
                _MotionBlur.enabled.value = _on;
            }
        }

        /// <summary>
        /// The toggle means windowed, so turning it on sets fullScreen to false.
        /// </summary>
        public void WindowMode(bool _on)
        {
            Screen.fullScreen = !_on;
        }

        /// <summary>
        /// Each volume callback passes the slider value unchanged to the named exposed parameter of
        /// audioMixer.
        /// </summary>
        public void BgmVolumeChange(float _value)
        {
            audioMixer.SetFloat("bgmVolume", _value);
        }
        public void EnvironmentVolumeChange(float _value)
        {
            audioMixer.SetFloat("environmentVolume", _value);
        }
        public void MasterVolumeChange(float _value)
        {
            audioMixer.SetFloat("masterVolume", _value);
        }

        public void SoundEffectVolumeChange(float _value)
        {
            audioMixer.SetFloat("soundEffectVolume", _value);
        }
        public void FootStepVolumeChange(float _value)
        {
            audioMixer.SetFloat("footStepVolume", _value);
        }

        public void SensityChange(float Sensity)
        {
            GameManager.mouseSensitivity = Sensity * 0.01f;

        }
        public void ZoomInSensityChange(float Sensity)
        {
            GameManager.mouseSensitivityZoomIn = Sensity * 0.01f;

        }

        /// <summary>
        /// Keeps the current fullscreen state. resolutionIndex must lie inside the array that
        /// ResolutionSync filled.
        /// </summary>
        public void SetResolution(int resolutionIndex)
        {
            Resolution resolution = resolutions[resolutionIndex];
            Screen.SetResolution(resolution.width, resolution.height, Screen.fullScreen, resolution.refreshRate);

        }

        public void SetQuality(int qualityIndex)
        {
            QualitySettings.SetQualityLevel(qualityIndex);
            qualityDropdown.value = qualityIndex;
        }

        /// <summary>
        /// Shows only the tip whose index matches; a value outside 0 to 2 hides all three tips.
        /// </summary>
        public void SetDiffculty(int _diffculty)
        {
            diffcultyDropdown.value = _diffculty;
            GameManager.SetDifficulty(_diffculty);
            diffculty0tip.SetActive(_diffculty == 0);
            diffculty1tip.SetActive(_diffculty == 1);
            diffculty2tip.SetActive(_diffculty == 2);
        }
        /// <summary>
        /// set all UI elements in the form to the right values
        /// </summary>
        public void SetFormSave()
        {
            //input to the right keys
            _tempKeyBinds = (string[])Assets.IntenseTPS.Scripts.Common.Settings.Instance.keyBinds.Clone();//用一个缓存存储keybind
            // Labels are refreshed only after the copy is in place, because ResetKeyButtons reads
            // _tempKeyBinds.
            ResetKeyButtons();

            float tempContrast = Assets.IntenseTPS.Scripts.Common.Settings.Instance.contrast;
            // Stored values go through SetvalueToSlider, so a saved value outside a slider's range
            // is shown at the nearest end of that range.
            SetvalueToSlider(ContrastSlider, tempContrast);

            float tempTemperature = Assets.IntenseTPS.Scripts.Common.Settings.Instance.temperature;
            SetvalueToSlider(TemperatureSlider, tempTemperature);

            float tempSaturation = Assets.IntenseTPS.Scripts.Common.Settings.Instance.saturation;
            SetvalueToSlider(SaturationSlider, tempSaturation);

            float tempSensitivity = Assets.IntenseTPS.Scripts.Common.Settings.Instance.sensitivity;
            SetvalueToSlider(SensitivitySlider, tempSensitivity);

            float tempZoomInSensitivity = Assets.IntenseTPS.Scripts.Common.Settings.Instance.zoomInSensitivity;
            SetvalueToSlider(ZoomInSensitivitySlider, tempZoomInSensitivity);

            int tempResIndex = Assets.IntenseTPS.Scripts.Common.Settings.Instance.resolutionIndex;
            if (tempResIndex >= resolutions.Length)//处理缓存记录溢出
            {
                tempResIndex = resolutions.Length - 1;
            }
            SetResolution(tempResIndex);
            if (resoultionDropdown)
            {
                resoultionDropdown.value = tempResIndex;
            }

            bool tempMotionBlurToggle = Assets.IntenseTPS.Scripts.Common.Settings.Instance.motionBlur;
            // The effect, the screen mode and the quality level are applied directly, and each
            // control is synced only when it is assigned, so a setting takes effect even without
            // its control.
            _MotionBlur.enabled.value = tempMotionBlurToggle;
            if (motionBlurToggle)
            {
                motionBlurToggle.isOn = tempMotionBlurToggle;
            }

            bool tempWindowMode = Assets.IntenseTPS.Scripts.Common.Settings.Instance.windowMode;
            Screen.fullScreen = !tempWindowMode;
            if (windowModeToggle)
            {
                windowModeToggle.isOn = tempWindowMode;
            }


            int tempQuality = Assets.IntenseTPS.Scripts.Common.Settings.Instance.qualitySettings;
            QualitySettings.SetQualityLevel(tempQuality);
            if (qualityDropdown)
            {
                qualityDropdown.value = tempQuality;
            }

            int tempDifficulty = Assets.IntenseTPS.Scripts.Common.Settings.Instance.difficultySetting;
            // Difficulty is applied to GameManager here; when the dropdown exists, SetDiffculty
            // applies it again and also updates the dropdown and the tips.
            GameManager.SetDifficulty(tempDifficulty);
            if (diffcultyDropdown)
            {
                SetDiffculty(tempDifficulty);
            }

            float tempMV = Assets.IntenseTPS.Scripts.Common.Settings.Instance.masterVolume;
            SetvalueToSlider(maSlider, tempMV);

            float tempSeV = Assets.IntenseTPS.Scripts.Common.Settings.Instance.soundEffectVolume;
            SetvalueToSlider(seSlider, tempSeV);

            float tempErV = Assets.IntenseTPS.Scripts.Common.Settings.Instance.environmentVolume;
            SetvalueToSlider(enrSlider, tempErV);

            float tempBgm = Assets.IntenseTPS.Scripts.Common.Settings.Instance.bgmVolume;
            SetvalueToSlider(bgmSlider, tempBgm);

            float tempFV = Assets.IntenseTPS.Scripts.Common.Settings.Instance.footStepVolume;
            SetvalueToSlider(fsSlider, tempFV);
        }
        /// <summary>
        /// Clamps value to [minValue, maxValue] before assigning it: with a range of 0 to 100, a
        /// stored 130 shows as 100 and -5 shows as 0. Returns the value actually set.
        /// </summary>
        private float SetvalueToSlider(Slider slider, float value)
        {
            float result;
            if (value < slider.minValue)
            {
                result = slider.minValue;
            }
            else if (value > slider.maxValue)
            {
                result = slider.maxValue;
            }
            else
            {
                result = value;
            }
            slider.value = result;
            return result;
        }

        /// <summary>
        /// Colour values are read from the live ColorGrading effect rather than the sliders, and
        /// window mode from Screen.fullScreen, so whatever the callbacks last applied is what gets
        /// saved.
        /// </summary>
        public void SaveValues()
        {
            // Cloned again so that later rebinds in this window do not change the saved array
            // before the next save.
            Assets.IntenseTPS.Scripts.Common.Settings.Instance.keyBinds = (string[])_tempKeyBinds.Clone();
            Assets.IntenseTPS.Scripts.Common.Settings.Instance.contrast = _ColorGrading.contrast.value;
            Assets.IntenseTPS.Scripts.Common.Settings.Instance.temperature = _ColorGrading.temperature.value;
            Assets.IntenseTPS.Scripts.Common.Settings.Instance.saturation = _ColorGrading.saturation.value;
            Assets.IntenseTPS.Scripts.Common.Settings.Instance.sensitivity = SensitivitySlider.value;
            Assets.IntenseTPS.Scripts.Common.Settings.Instance.zoomInSensitivity = ZoomInSensitivitySlider.value;
            Assets.IntenseTPS.Scripts.Common.Settings.Instance.qualitySettings = qualityDropdown.value;
            Assets.IntenseTPS.Scripts.Common.Settings.Instance.resolutionIndex = resoultionDropdown.value;
            Assets.IntenseTPS.Scripts.Common.Settings.Instance.motionBlur = _MotionBlur.enabled.value;
            Assets.IntenseTPS.Scripts.Common.Settings.Instance.windowMode = !Screen.fullScreen;

            Assets.IntenseTPS.Scripts.Common.Settings.Instance.masterVolume = maSlider.value;
            Assets.IntenseTPS.Scripts.Common.Settings.Instance.soundEffectVolume = seSlider.value;
            Assets.IntenseTPS.Scripts.Common.Settings.Instance.environmentVolume = enrSlider.value;
            Assets.IntenseTPS.Scripts.Common.Settings.Instance.bgmVolume = bgmSlider.value;
            Assets.IntenseTPS.Scripts.Common.Settings.Instance.footStepVolume = fsSlider.value;

            Assets.IntenseTPS.Scripts.Common.Settings.Instance.difficultySetting = GameManager.difficulty;
            Assets.IntenseTPS.Scripts.Common.Settings.Instance.SaveToFile(true);
        }
    }
}
