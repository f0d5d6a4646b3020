/*
 * Registers a map tip for its game object with the shared tip generator from PlayerSlot.Instance,
 * and removes it when the object is disabled or destroyed. The showed flag pairs each ShowUp with
 * one DestroyWithID and keeps it to one tip per object.
 */
using Assets.IntenseTPS.Scripts.Common;
using UnityEngine;

namespace Assets.IntenseTPS.Scripts.Inventory
{
    public class MapIcon : MonoBehaviour
    {
        public Sprite Icon;

        private ScreenSpaceWorldTipGenerator Generator;
        private bool showed;

        void Start()
        {
            Generator = PlayerSlot.Instance.tipGenerator;
            if (Generator)
            {
                ShowUp();
            }
            else
            {
                StartCoroutine(WaitShow());
            }
        }

        /// <summary>
        /// This is the only retry. If the generator is still missing after 0.5 s, nothing further
        /// is attempted.
        /// </summary>
        private System.Collections.IEnumerator WaitShow()
        {
            yield return new WaitForSeconds(0.5f);
            var generator = PlayerSlot.Instance.tipGenerator;
            if (generator)
            {
                Generator = generator;
                ShowUp();
            }
        }

        public void ShowUp()
        {
            if (Icon && !showed)
            {
                Generator.CreateMapTip(gameObject, Icon);
                showed = true;
            }

        }

        void OnDestroy()
        {
            if (showed)
            {
                Generator.DestroyWithID(gameObject);
                showed = false;
            }
        }

        /// <summary>
        /// On the first activation Unity calls OnEnable before Start, while Generator is still
        /// null, so the first tip comes from Start. Later re-enables show the tip again here.
        /// </summary>
        void OnEnable()
        {
            if (Generator)
            { 
                ShowUp();
            }
        }

        void OnDisable()
        {
            if (showed)
            {
                Generator.DestroyWithID(gameObject);
                showed = false;
            }
        }
    }
}
