/*
 * Holds toggles for drawing vision and hearing sensor shapes. Outside the editor, the component
 * removes itself in Awake.
 */
using UnityEngine;

namespace Assets.IntenseTPS.Scripts.AI.Debugging
{
    public class AIMonoDebugger : MonoBehaviour
    {
        public bool visionSensorShapes;
        public bool hearingSensorShapes;

        private void Awake()
        {
            if (!Application.isEditor)
                Destroy(this);
        }


    }

}
