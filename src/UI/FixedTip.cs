using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.IntenseTPS.Scripts.UI
{
    /// <summary>
    /// A tip that stays at a fixed place on the screen for showTime seconds.
    /// </summary>
    public class FixedTip : MonoBehaviour
    {
        public Text tipText;
        public float showTime = 3f;

        public void Activate(string _text)
        {
            tipText.text = _text;
            gameObject.SetActive(true);
            StopAllCoroutines();
            StartCoroutine(Hide());
        }

        private IEnumerator Hide()
        {
            yield return new WaitForSecondsRealtime(showTime);
            gameObject.SetActive(false);
        }
    }
}
