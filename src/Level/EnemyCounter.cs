/*
 * Tracks a wave of enemies with a row of on-screen icons and clears the wave when the count
 * reaches zero. AddEnemy sets the count and lays out one icon per enemy; EnemyDown decrements it
 * and hides the icon in the matching slot. At zero, EnemyDown destroys the icons and spawns the
 * clear UI and sound. Timer holds the stage: it becomes 1 after the first wave, so a trigger entry
 * either calls relief (Timer 2) or lets go. Clearing the relief wave raises Timer to 3, which also
 * calls LetGo.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Assets.IntenseTPS.Scripts.Level
{
    public class EnemyCounter : MonoBehaviour
    {
        
        [HideInInspector]
        public int EnemyAmount;
        public RectTransform screenSpaceCanvas;
        public GameObject Figure;
        public GameObject ClearUi;
        public GameObject ClearSe;
        [Space]
        public List<GameObject> Object2Deactivate;
        [Space]
        public int Relief2Add;
        public GameObject ReliefUi;
        public GameObject ReliefSe;
        [Range(0, 1)]
        public float Randomize;
        [Space]
        public List<GameObject> Relief2Activate;


        private List<GameObject> Figures = new List<GameObject>();
        private bool Clear = false;
        private float roll;
        private int Timer;
        private bool isFirst = true;


        public void AddEnemy(int Enemy2Add)
        {
            // Replaces the count rather than adding to it. Each icon sits 50 units left of the
            // previous one at height 455, so with 3 enemies the x positions are 0, -50 and -100.
            EnemyAmount = Enemy2Add;
            for (int i = 0; i < EnemyAmount; i++)
            {
                if (Figure)
                {

                    GameObject _figure = Instantiate(Figure.gameObject, screenSpaceCanvas.transform);
                    _figure.GetComponent<UnityEngine.UI.Image>().rectTransform.localPosition = new Vector3(0 - i * 50, 450f + 5f, 0);
                    Figures.Add(_figure);
                   
                }

            }
        }

        public void AddRelief()
        {
            foreach (GameObject o in Relief2Activate)
            {
                o.gameObject.SetActive(true);
            }
            AddEnemy(Relief2Add);
            Timer = 2;


        }

        /// <summary>
        /// After the decrement, the icon at x = -EnemyAmount*50 is hidden, which is the leftmost
        /// visible one. With 3 enemies the first kill hides the icon at -100.
        /// </summary>
        public void EnemyDown(bool isVip)
        {
            EnemyAmount--;
            // If the first enemy downed is a VIP, its icon is hidden and Randomize is zeroed, so
            // the later trigger roll never calls relief.
            if (isFirst & isVip)
            {
                foreach (GameObject o in Figures)
                {
                    if (o.transform.localPosition.x == 0 - EnemyAmount * 50)
                    {
                        o.SetActive(false);

                    }
                }
                Randomize = 0;
            
            
            }
            if(EnemyAmount != 0)
            {
                foreach (GameObject o in Figures)
                {
                    if (o.transform.localPosition.x == 0 - EnemyAmount * 50)
                    {
                        o.SetActive(false);

                    }
                }
            }
            else
            {
                foreach (GameObject o in Figures)
                {
                    Destroy(o.gameObject);
                }
                Figures = new List<GameObject>();
                // Timer goes from 0 to 1 after the first wave, enabling the trigger roll, and from
                // 2 to 3 after a relief wave, which ends the encounter.
                Timer++;
                if (Timer == 3)
                {
                    LetGo();
                }
                if (ClearUi)
                {
                    Instantiate(ClearUi.gameObject, screenSpaceCanvas.transform);
                }
                if (ClearSe)
                {
                    Instantiate(ClearSe.gameObject, gameObject.transform);
                }

            }
            isFirst = false;
        }

        public void LetGo()
        {
            foreach (GameObject o in Object2Deactivate)
            {
                o.gameObject.SetActive(false);
            }
            // Timer 5 matches neither case in OnTriggerEnter, so trigger entries do nothing before
            // Destroy takes effect.
            Timer = 5;
            Destroy(gameObject);


        }

        /// <summary>
        /// Any entering collider counts; Timer values other than 0 and 1 fall through with no
        /// effect.
        /// </summary>
        private void OnTriggerEnter(Collider collider)
        {
            if (Timer == 0)
            {
                return;
            }

            if (Timer == 1)
            {
                roll = Random.Range(0f, 1f);
                // With Randomize 0.3, a roll of 0.25 calls relief and a roll of 0.6 lets go.
                if (roll < Randomize)
                {
                    AddRelief();
                }
                else
                {
                    LetGo();
                }
                return;
            }
        }
    }
}
