/*
 * Drives the player menu and the pause menu from one shared active flag. EnableTab is the entry
 * point for tab buttons: it throttles toggles by minTabEnableDisableInterval, switches the active
 * tab, and opens or closes the menu. PauseGame closes an open player menu before toggling the
 * pause menu. Both menus go through DisablePlayer, which sets the flag, shows or hides the cursor,
 * frees or locks it, and raises OnPlayerMenuActivateAction. PanelAct hides the canvas group
 * without deactivating it.
 */
using UnityEngine;
using System.Collections.Generic;
using Assets.IntenseTPS.Scripts.Common;
using System;
using Assets.IntenseTPS.Scripts.Controllers.Humanoid.Player;
using System.Linq;
using Assets.IntenseTPS.Scripts.Inventory.PlayerMenu.ItemMenuTab;

namespace Assets.IntenseTPS.Scripts.Inventory.PlayerMenu
{
    public class PlayerMenuEnabler : MonoBehaviour
    {
        /// <summary>
        /// True while either the player menu or the pause menu is open; DisablePlayer sets it.
        /// </summary>
        public bool _isActive = false;

        /// <summary>
        /// dis, formove
        /// </summary>
        public Action<bool,bool> OnPlayerMenuActivateAction;

        public ExaminePanel ExaminePanel;
        
        public PauseMenu pauseMenu;

        /// <summary>
        /// Time of the last accepted tab or pause toggle, shared by EnableTab, PauseGame and
        /// CanPause.
        /// </summary>
        private float lastTabEnableDisableTime;
        [SerializeField]
        private float minTabEnableDisableInterval = 1f;

        private CanvasGroup canvasGroup;
        private List<TabPanelBase> tabs = new List<TabPanelBase>();

        /// <summary>
        /// True only while the player menu itself is open, unlike _isActive, which also covers the
        /// pause menu.
        /// </summary>
        private bool playerMenu;
        [HideInInspector]
        public bool pauseMenuon;

        public bool IsPlayerMenuActive
        {
            get
            {
                return _isActive;
            }
        }

        public TabPanelBase ActiveTab { get; private set; }

        [HideInInspector]
        public PlayerMenuNHudManager menuNHudManager;

        // Use this for initialization
        void Awake()
        {
            canvasGroup = GetComponent<CanvasGroup>();
            var childTabs = GetComponentsInChildren<TabPanelBase>();
            foreach (var item in childTabs)
            {
                tabs.Add(item);
            }
            // The panel starts visible, and Wait hides it with PanelAct(false) 0.2 s after Awake.
            StartCoroutine(Wait(0.2f));
        }

        /// <summary>
        /// button function
        /// </summary>
        public void EnablePlayerMenu()
        {
            // Refuses while either menu is open, so this call never opens the player menu on top
            // of the pause menu.
            if (IsPlayerMenuActive || pauseMenuon) { return; }
            playerMenu = true;
            PanelAct();
            MainUI.Instance.DefaultSound(0);
            DisablePlayer(true, false);
            foreach (var item in tabs)
            {
                item.OnTabManagerEnabled();
            }
        }

        /// <summary>
        /// button function
        /// </summary>
        public void DisablePlayerMenu()
        {
            if (!IsPlayerMenuActive) { return; }
            playerMenu = false;
            ExaminePanel.dropdestroySlider.PanelAct(false);
            PanelAct(false);
            MainUI.Instance.FollowTip("");
            DisablePlayer(false, false);
            foreach (var item in tabs)
            {
                item.OnTabManagerDisabled();
            }
        }

        /// <summary>
        /// 포즈메뉴 on
        /// </summary>
        /// <param name="ui"></param>
        public void EnablePauseMenu(bool ui = true)
        {
            // While pauseMenu.update is set, both pause calls do nothing and pauseMenuon keeps its
            // value.
            if (pauseMenu.update) { return; }
            pauseMenuon = true;
            DisablePlayer(true, true);
            PlayerSlot.Instance.tpsCamera.FreeLook(true);
            pauseMenu.OpenPauseMenu(true, ui);
        }

        /// <summary>
        /// 포즈메뉴 off
        /// </summary>
        /// <param name="ui"></param>
        public void DisablePauseMenu(bool ui = true)
        {
            if (pauseMenu.update) { return; }
            pauseMenuon = false;
            DisablePlayer(false, true);
            PlayerSlot.Instance.tpsCamera.FreeLook(false);
            pauseMenu.OpenPauseMenu(false, ui);
        }

        /// <summary>
        /// The first argument is the open state. The second is passed on to listeners: false from
        /// the player menu, true from the pause menu, true by default.
        /// </summary>
        public void DisablePlayer(bool _dis, bool _formove = true)
        {
            _isActive = _dis;
            Cursor.visible = _dis;

            if (OnPlayerMenuActivateAction != null)
                OnPlayerMenuActivateAction(_dis, _formove);
            // Closing locks the cursor and hides it; opening frees it.
            if (!_dis)
                Cursor.lockState = CursorLockMode.Locked;
            else
                Cursor.lockState = CursorLockMode.None;
        }

        /// <summary>
        /// 포즈메뉴 구현중 나타난 문제.
        /// 포즈 메뉴를 포즈메뉴 버튼, 혹은 esc로 닫기를 1초 이내로 시도할경우 포즈메뉴가 비활성화 되지 않는다.
        /// 구현할 때 포즈메뉴를 이스케이프 키로 호출하는것과 버튼으로 불러올 때 약간의 시간차가 있어 할 수 있는일
        /// </summary>
        /// <returns></returns>
        public bool CanPause()
        {
            // With the default interval of 1 s, this is true once more than about 0.33 s has
            // passed since the last toggle.
            return Time.time - lastTabEnableDisableTime > minTabEnableDisableInterval / 3;
        }

        public bool PauseGame(bool ui = true)
        {
            // An open player menu is closed first, which clears _isActive, so the check below then
            // opens the pause menu. Pressing pause from the player menu therefore switches to the
            // pause menu.
            if (playerMenu)
            {
                DisablePlayerMenu();
            }
            if (IsPlayerMenuActive)
            {
                DisablePauseMenu(ui);
            }
            else
            {
                EnablePauseMenu(ui);
            }
            lastTabEnableDisableTime = Time.time;
            // pauseMenuon stays unchanged if the pause menu refused the call.
            return pauseMenuon;
        }

        public bool EnableTab(TabPanelBase tab)
        {
            // Rejected calls only report whether the player menu is open. With a 1 s interval,
            // after a toggle at 5.0 s a click at 5.5 s is ignored and one at 6.2 s is accepted.
            if (pauseMenuon || !tab || Time.time - lastTabEnableDisableTime < minTabEnableDisableInterval) { return playerMenu; }
            // Clicking the tab that is already shown closes the whole menu.
            if (IsPlayerMenuActive && ActiveTab && tab == ActiveTab)
            {
                DisablePlayerMenu();
                lastTabEnableDisableTime = Time.time;
                return playerMenu;
            }
            lastTabEnableDisableTime = Time.time;
            // The new tab is enabled before the previous one is disabled. If the menu was closed,
            // EnablePlayerMenu then notifies every tab.
            tab.EnableTab();
            if (ActiveTab && ActiveTab != tab)
            {
                ActiveTab.DisableTab();
            }
            ActiveTab = tab;
            if (!IsPlayerMenuActive)
            {
                EnablePlayerMenu();
            }
            return playerMenu;
        }       

        public T GetTab<T>() where T : TabPanelBase
        {
            if (tabs == null) { return default(T); }
            // Matches the exact runtime type, so a subclass of T is not returned; the result is
            // null when no tab matches.
            return tabs.FirstOrDefault(x => x.GetType() == typeof(T)) as T;
        }

        System.Collections.IEnumerator Wait(float sec)
        {
            yield return new WaitForSeconds(sec);
            PanelAct(false);
        }

        /// <summary>
        /// Alpha, interactable and blocksRaycasts change together, so the hidden panel stays active
        /// but is neither visible nor catching clicks.
        /// </summary>
        public void PanelAct(bool open = true)
        {
            if (open)
            {
                canvasGroup.alpha = 1;
            }
            else
            {
                canvasGroup.alpha = 0;
            }
            canvasGroup.interactable = open;
            canvasGroup.blocksRaycasts = open;
        }

        public void DebugSave()
        {
            // Saves only when a menuNHudManager has been assigned.
            if (menuNHudManager)
            {
                PlayerSlot.Instance.SaveFileForPlayer();
            }
        }
    }
}
