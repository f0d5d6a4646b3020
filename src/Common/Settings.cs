/*
 * Holds game settings on a component that survives scene loads and is reached through one static
 * instance. Its fields show plain values, lists, an enum and a nested serializable class under
 * inspector headers. When another Settings wakes, the older instance's GameObject is destroyed and
 * the newer one takes the instance slot.
 */
using System.Collections.Generic;
using UnityEngine;
using Assets.IntenseTPS.Scripts.Other;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Assets.IntenseTPS.Scripts.Common
{
    [System.Serializable]
    public class Settings : ASettings
    {
        [Header("--Simple primitive example--")]
        public float contrast = -10;
        public float saturation = -28;
        public float sensitivity = 0.5f;
        public float zoomInSensitivity = 0.5f;
        public float temperature;
        public int resolutionIndex;
        public int qualitySettings = 2;
        public int difficultySetting;
        public bool motionBlur = true;
        public bool windowMode;
        public bool english;
        public float masterVolume;
        public float bgmVolume;
        public float environmentVolume;
        public float soundEffectVolume;
        public float footStepVolume;
        [Header("--Lists and arrays--")]
        public List<bool> characterDetailSetting;
        public List<bool> patches;
        public string characterCode = "";
        public int showPatch = -1;
        public string[] keyBinds;
        [Header("--Enum and Class--")]
        public EnumExample enumExample;
        public enum EnumExample
        {
            Enum1,
            Enum2
        }
        public MySpecialClassExample classExample;
        [System.Serializable]
        public class MySpecialClassExample
        {
            public string txt = "abcd";
        }
        //Singleton pattern
        public static Settings _instance;
        /// <summary>
        /// Runs the base Awake first, marks the object to survive scene loads, then takes the
        /// singleton slot.
        /// </summary>
        private void Awake()
        {
            base.Awake();
            DontDestroyOnLoad(gameObject);
            SetupSingelton();
        }

        /// <summary>
        /// Singleton pattern stuff
        /// </summary>
        public static Settings Instance { get { return _instance; } }
        private void SetupSingelton()
        {
            // The newest Settings wins: the previous instance's whole GameObject is destroyed, so
            // Instance refers to the most recently awakened Settings.
            if (_instance != null)
            {
                Destroy(_instance.gameObject);
                _instance = this;
            }
            else
            {
                _instance = this;
            }
        }

    }
}
