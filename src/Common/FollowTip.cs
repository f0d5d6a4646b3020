/*
 * Shows this component's tip text through the shared MainUI instance while the pointer is over the
 * object, clears it on exit, and does nothing on click.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace Assets.IntenseTPS.Scripts.Common
{
    public class FollowTip : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerClickHandler
    {
        public string tiptext;
        public virtual void OnPointerEnter(PointerEventData data)
        {
            // With empty text, entering shows no tip.
            if (tiptext != "")
            {
                GenSingleton<MainUI>.Instance.FollowTip(tiptext);
            }
        }

        public virtual void OnPointerExit(PointerEventData data)
        {
            GenSingleton<MainUI>.Instance.FollowTip("");
        }

        public virtual void OnPointerClick(PointerEventData data)
        {
        }
    }
}
