/*
 * Key-binding button that passes itself to the settings window's KeySetStart on click. uiChang
 * sets its label and, unless given the default color, its image color.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Assets.IntenseTPS.Scripts.Common;

namespace Assets.IntenseTPS.Scripts.Controls
{

  public class KeyBindButton : MonoBehaviour,IPointerClickHandler
  {
		public int KeyId;
		public Text text;

		public void OnPointerClick(PointerEventData data)
		{
			GenSingleton<MainUI>.Instance.settingWindow.KeySetStart(this);
		}

		public void uiChang(Color _c,string _t)
		{
			text.text=_t;
      if(_c!=default(Color))GetComponent<Image>().color=_c;
		}
	}

}
