/*
 * UI button for one achievement. It shows the English or the other name and description, depending
 * on GameManager.english. On hover it previews its badge and description. On click it either opens
 * the achievement in the main UI's achievement window with one sound, or, when not usable, clears
 * that window with another sound.
 */
using UnityEngine;
using Assets.IntenseTPS.Scripts.Common;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace Assets.IntenseTPS.Scripts.Controls
{

  public class AchievementButton : MonoBehaviour,IPointerClickHandler,IPointerEnterHandler,IPointerExitHandler
  {
		public string AchievementNameE;
		public string AchievementNameC;
		public string AchievementDisE;
		public string AchievementDisC;
		[HideInInspector]public bool canUse;
		public int achievementId;
		public GameObject badge;
		public Text text;
		public string steamApiCode="";

		public string AchievementName
		{
			get
			{
				if (GameManager.english)
				{
					return this.AchievementNameE;
				}
				return this.AchievementNameC;
			}
		}

		public string AchievementDis
		{
			get
			{
				if (GameManager.english)
				{
					return this.AchievementDisE;
				}
				return this.AchievementDisC;
			}
		}

		public void Start()
		{
			this.text.text = this.AchievementName;
		}

		public void OnPointerClick(PointerEventData data)
		{
			if (this.canUse)
			{
				GenSingleton<MainUI>.Instance.achievementWindow.AchievementSet(this);
				GenSingleton<MainUI>.Instance.DefaultSound(1);
			}
			else
			{
				GenSingleton<MainUI>.Instance.achievementWindow.ClearAchievement();
				GenSingleton<MainUI>.Instance.DefaultSound(2);
			}
		}

    /// <summary>
    /// A default Color leaves the image color unchanged; the flag decides what a click does.
    /// </summary>
    public void UiChang(Color _c, bool _can)
    {
			if(_c!=default(Color))GetComponent<Image>().color = _c;
      canUse = _can;
    }

		public void OnPointerEnter(PointerEventData data)
		{
			if (this.badge)
			{
				GenSingleton<MainUI>.Instance.PatchViewer(this.badge);
			}
			// The hover description replaces whatever the window showed until pointer exit resets
			// it.
			GenSingleton<MainUI>.Instance.achievementWindow.achievementDis.text = this.AchievementDis;
		}

		/// <summary>
		/// Clears the badge preview and resets the description text to N/A.
		/// </summary>
		public void OnPointerExit(PointerEventData data)
		{
			GenSingleton<MainUI>.Instance.PatchViewer(null);
			GenSingleton<MainUI>.Instance.achievementWindow.achievementDis.text = "N/A";
		}
	}

}
