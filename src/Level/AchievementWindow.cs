/*
 * Drives the achievement badge panel, where each AchievementButton under achievementList stands
 * for one entry in the Settings.Instance.patches unlock flags. Awake collects the buttons and
 * restores the saved selection. From then on, every change to the selected id `_show` (selecting,
 * clearing, loading) recolours all buttons and recomputes `_badge`, then hands that badge to
 * playerWeapon when one is assigned. SaveSelet writes the selection back to Settings.
 * UnlockAchievement reports an unlock to Steam, records it in the flags and refreshes the buttons.
 */
using Assets.IntenseTPS.Scripts.Common;
using Assets.IntenseTPS.Scripts.Controllers.Humanoid.Gear.Weapon;
using Assets.IntenseTPS.Scripts.Controls;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.IntenseTPS.Scripts.Level
{
    public class AchievementWindow : WindowBase
    {
        //表示状态色
        public Color achievementSetColor;
        public Color achievementDisableColor;
        /// <summary>
        /// Read in Awake from the first button's Image and used as the colour for unlocked buttons
        /// that are not selected.
        /// </summary>
        private Color achievementDefColor;
        //显示内容
        public Text achievementDis;
        public Transform achievementList;
        /// <summary>
        /// 对应选择成就
        /// </summary>
        private int _show = -1;

        [HideInInspector]
        public PlayerWeaponManager playerWeapon;

        /// <summary>
        /// 测试逻辑有点繁琐，可以不看
        /// </summary>
        private AchievementButton[] aButtons;
        [HideInInspector]
        public GameObject _badge;

        public override void Awake()
        {
            base.Awake();
            // Awake needs at least one AchievementButton under achievementList, because the next
            // line reads aButtons[0].
            aButtons = achievementList.GetComponentsInChildren<AchievementButton>();
            achievementDefColor = aButtons[0].GetComponent<Image>().color;
            SetFormSave();
            ResetAchievementButtons();
        }
        /// <summary>
        /// 任意改变
        /// </summary>
        /// <param name="_butto"></param>
        public void AchievementSet(AchievementButton _butto)
        {

            // Only the id is stored here. The badge itself is found by ResetAchievementButtons,
            // which runs before LoadBadge so that `_badge` is up to date.
            _show = _butto.achievementId;
            ResetAchievementButtons();
            if (playerWeapon)
                playerWeapon.LoadBadge(_badge);
        }
        public void ResetAchievementButtons()
        {
            _badge = null;
            var aninfo = Settings.Instance.patches;
            for (int i = 0; i < aButtons.Length; i++)
            {
                // The selected check comes before the unlock check. A saved showPatch that points
                // at a locked id therefore still shows that button in achievementSetColor and
                // still supplies its badge. Each achievementId must be a valid index into patches.
                if (aButtons[i].achievementId == _show)
                {
                    aButtons[i].UiChang(achievementSetColor, false);
                    _badge = aButtons[i].badge;
                }
                else if (aninfo[aButtons[i].achievementId])
                {
                    aButtons[i].UiChang(achievementDefColor, true);
                }
                else
                {
                    aButtons[i].UiChang(achievementDisableColor, false);
                }
            }
        }
        /// <summary>
        /// 未选中任何成就
        /// </summary>
        public void ClearAchievement()
        {
            // Unlike AchievementSet, this clears `_show`, so no button can match and no badge is
            // sent to the weapon.
            _show = -1;
            _badge = null;
            var aninfo = Settings.Instance.patches;
            for (int i = 0; i < aButtons.Length; i++)
            {
                if (aninfo[aButtons[i].achievementId])
                {
                    aButtons[i].UiChang(achievementDefColor, true);
                }
                else
                {
                    aButtons[i].UiChang(achievementDisableColor, false);
                }
            }
            if (playerWeapon)
                playerWeapon.LoadBadge(null);
        }
        /// <summary>
        /// 加载存档
        /// </summary>
        public void SetFormSave()
        {
            // Both Awake and the loading path rely on this: `_badge` stays null when the saved
            // value is -1 or matches no button.
            _show = Settings.Instance.showPatch;
            ResetAchievementButtons();
            if (playerWeapon)
                playerWeapon.LoadBadge(_badge);
        }
        /// <summary>
        /// 选玩家角色时调用保存
        /// </summary>
        public void SaveSelet()
        {
            Settings.Instance.showPatch = _show;
            Settings.Instance.SaveToFile(true);
        }
        /// <summary>
        /// 解锁成就，与steam api配合
        /// </summary>
        /// <param name="_achievementId">成就ID在controls.achievementButton</param>
        public void UnlockAchievement(int _achievementId)
        {
            // Steam is only told outside inDev, and only for the first button with this id whose
            // canUse is false. This happens before the local already-unlocked check below.
            if (!GameManager.inDev)
            {
                for (int i = 0; i < aButtons.Length; i++)
                {
                    if (aButtons[i].achievementId == _achievementId && !aButtons[i].canUse)
                    {
                        SteamScript.UnlockAchievement(aButtons[i].steamApiCode);
                        break;
                    }
                }
            }
            var aninfo = Settings.Instance.patches;
            // When the flag is already set, nothing is saved and the buttons are not refreshed.
            if (aninfo[_achievementId])
                return;//如果玩家已经获得此标记则直接返回
            //否则开始增加
            aninfo[_achievementId] = true;
            Settings.Instance.patches = aninfo;
            Settings.Instance.SaveToFile(true);
            ResetAchievementButtons();//检查当前是否按钮为关闭的要开启
        }
    }
}
