using Assets.IntenseTPS.Scripts.Level;
using UnityEngine;
namespace Assets.IntenseTPS.Scripts.Common
{
    public class LevelObject : MonoBehaviour
    {
        public int levelObjectId;
        public Sprite sprite;
        /// <summary>
        /// Returns the English name when GameManager.english is set, otherwise the Chinese one.
        /// </summary>
        public string ObjectName
        {
            get
            {
                if (GameManager.english) return ObjectNameE;
                return ObjectNameC;
            }
        }
        public string ObjectNameE;
        public string ObjectNameC;

        /// <summary>
        /// Registers with the level manager only if one exists at Start; ReCollect takes the object
        /// out of the same list, if there is one.
        /// </summary>
        private void Start()
        {
            LevelManager levelManager = GenSingleton<MainUI>.Instance.levelManager;
            if (levelManager)
            {
                levelManager._levelObjects.Add(this);
            }
        }
        public void ReCollect()
        {
            LevelManager levelManager = GenSingleton<MainUI>.Instance.levelManager;
            if (levelManager)
            {
                levelManager._levelObjects.Remove(this);
            }
        }

    }
}
