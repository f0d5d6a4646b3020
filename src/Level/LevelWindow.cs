/*
 * Runs the level-selection window. A progress counter, Plot, decides which LevelEntrance objects
 * are visible. SeletLevel highlights one entrance and fills in its description. The start button
 * appears only when the entrance has a scene code, and LoadLevel saves, silences the menu and
 * loads that scene asynchronously. LevelOver is the return path from a level: a win on the current
 * plot step advances Plot, the matching music plays, and the entrances are recomputed.
 */
using System.Collections.Generic;
using Assets.IntenseTPS.Scripts.Common;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Assets.IntenseTPS.Scripts.Level
{
    public class LevelWindow : WindowBase
    {
        public GameObject StartButtton;
        public Text LevelDescribeText;
        public Image Levelimage;
        public Color LevelColor;
        public Color SeletLevelColor;

        [Space]
        public AudioClip WinBgm;
        public AudioClip LoseBgm;
        [Space]
        [HideInInspector]
        public LevelEntrance CurlevelE;
        [HideInInspector]
        public List<LevelEntrance> levelEntrances;
        [HideInInspector]
        public int Plot = 0;
        [HideInInspector]
        public int CurPlot;
        [HideInInspector]
        public string CurSceneCode;
        [HideInInspector]
        public LevelMode CurLevelMode;

        private SummarWindow summarWindow;
        public CharacterWindows characterWindows;

        public void Start()
        {
            summarWindow = GenSingleton<MainUI>.Instance.summarWindow;
            SetEntrances();
        }
        public void SeletLevel(LevelEntrance _le)
        {
            // The previously chosen entrance goes back to LevelColor before the new one takes
            // SeletLevelColor, so only one entrance is highlighted at a time.
            if (CurlevelE)
            {
                CurlevelE.bcak.color = LevelColor;
            }
            CurlevelE = _le;
            if (CurlevelE.LevelDescribe != "")
            {
                LevelDescribeText.text = CurlevelE.LevelDescribe;
            }
            else
            {
                LevelDescribeText.text = "本关卡无描述";
            }
            if (CurlevelE.LevelImage)
            {
                Levelimage.sprite = CurlevelE.LevelImage;
            }
            CurlevelE.bcak.color = SeletLevelColor;

            // An empty SceneCode marks an entrance that can be shown but not started.
            StartButtton.SetActive(CurlevelE.SceneCode != "");
            GenSingleton<MainUI>.Instance.DefaultSound(1);
        }
        public override void WindowClose()
        {
            base.WindowClose();
        }

        public void OnpeLevel()
        {
            // OnpeLevel refuses to start an entrance whose scene code is empty.
            if (CurlevelE.SceneCode == "")
            {
                Debug.LogWarning("unuseable level,check levelplot setting");
                return;
            }
            LoadLevel();
        }
        public void LoadLevel()
        {
            // Settings are saved and the music and main UI are turned off before the asynchronous
            // scene load begins.
            summarWindow.WindowClose();
            Settings.Instance.SaveToFile(true);
            MainUI.Bgm(null, false);
            MainUI.ActiveMainUI(false);
            SceneManager.LoadSceneAsync(CurlevelE.SceneCode);
            WindowClose();
        }
        /// <summary>
        /// 关卡结束回到关卡界面
        /// </summary>
        /// <param name="isWin"></param>
        public void LevelOver(bool isWin, int _kill = 0, int _shot = 0, float _heal = 1)
        {
            if (isWin)
            {
                // Only a win on the newest step advances progress. With Plot 2, winning at CurPlot
                // 2 gives Plot 3, while winning a replayed level at CurPlot 1 leaves Plot
                // unchanged.
                if (CurPlot == Plot)
                {
                    Plot++;
                }
                Settings.Instance.SaveToFile(true);
                MainUI.Bgm(WinBgm, false);
            }
            else
            {
                MainUI.Bgm(LoseBgm, false);
            }
            StartButtton.SetActive(false);
            SetEntrances();
        }
        /// <summary>
        /// 更新关卡界面显示
        /// </summary>
        public void SetEntrances()
        {
            if (levelEntrances.Count == 0) { Debug.Log("there is no levels"); return; }
            // The selection is cleared and every visible entrance is reset to LevelColor, so no
            // highlight is left over. An empty list returns early and keeps CurlevelE.
            CurlevelE = null;
            foreach (LevelEntrance entrance in levelEntrances)
            {
                // For example, with Plot 1, entrances with PlotInt 0 or 1 are shown and those with
                // PlotInt 2 or higher are hidden.
                if (Plot < entrance.PlotInt)//不符合任务进度就隐藏
                {
                    entrance.Active = false;
                    entrance.gameObject.SetActive(false);
                    continue;
                }
                else
                {
                    entrance.Active = true;
                    entrance.gameObject.SetActive(true);
                    entrance.bcak.color = LevelColor;

                    entrance.TextBox.text = entrance.LevelName;
                }

            }
        }

    }

}
