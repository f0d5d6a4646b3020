/*
 * Base for one-shot interactive scene objects. The first Use spawns the tip sound prefab at this
 * position and switches the music to Bgm, each only when assigned. It then marks the object used,
 * so later calls return at once. TipText picks the E or C string according to GameManager.english.
 */
using UnityEngine;
using Assets.IntenseTPS.Scripts.Common;


namespace Assets.IntenseTPS.Scripts.Level
{
    public class Interconvertible : MonoBehaviour
    {
        public int ItemRequireID = -1;
        public int ItemRequireCount = 1;

        public string TipTextE;
        public string TipTextC;
        public string TipText
        {
            get {if (GameManager.english) return TipTextE; else return TipTextC;}
        }
        public AudioClip Bgm;
        public AudioSource TipSound;

        /// <summary>
        /// Once true, every Use, including overrides that check it, returns immediately.
        /// </summary>
        public bool uesed;

        public virtual void Start()
        {

        }


        public virtual void Use()
        {
            if (uesed)
            {
                return;
            }
            if (TipSound)

                Instantiate(TipSound, this.gameObject.transform.position, new Quaternion());

            if (Bgm)
            {

                MainUI.Bgm(Bgm, false);
            }


            uesed = true;


        }


    }
}
