/*
 * Represents one selectable level in a level window's list. On Awake it adds itself to the
 * window's levelEntrances if not already there, and caches its own Image. A click asks the window
 * to select this entry unless it is already the current entry or Active is false.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Assets.IntenseTPS.Scripts.Common;



namespace Assets.IntenseTPS.Scripts.Level
{
    public class LevelEntrance : MonoBehaviour,IPointerClickHandler
    {
        public Text TextBox;
        [Space]
        public string LevelName;
        public string LevelDescribe;
        [Space]
        public int useableCharacter = 1;
        [Space]
        public string SceneCode;
        public int PlotInt;
        public Sprite LevelImage;
        public LevelWindow levelWindow;
        [HideInInspector]
        public bool Active = true;


        [HideInInspector]
        public Image bcak;


        public void Awake()
        {
            if (!levelWindow.levelEntrances.Contains(this))
            {
                levelWindow.levelEntrances.Add(this);
            }
            bcak = gameObject.GetComponent<Image>();
        }

        public void OnPointerClick(PointerEventData data)
        {
            // Re-clicking the selected entry, or clicking an inactive one, does nothing.
            if (levelWindow.CurlevelE == this || !Active)
            { 
                return;
            }
            levelWindow.SeletLevel(this);

        }


    }
}
