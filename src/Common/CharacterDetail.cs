using UnityEngine;

namespace Assets.IntenseTPS.Scripts.Common
{
    /// <summary>
    /// One optional part of a character that the player can turn on or off, shown by default when
    /// def is set.
    /// </summary>
    [System.Serializable]
    public class CharacterDetail
    {
        public string nameE;
        public string nameC;
        public string describeE;
        public string describeC;
        public bool def = true;
        public GameObject detailObject;

        public string Name
        {
            get
            {
                if (GameManager.english) return nameE;
                else return nameC;
            }
        }

        public string Description
        {
            get
            {
                if (GameManager.english) return describeE;
                else return describeC;
            }
        }
    }
}
