/*
 * Memory entry holding the transform used as the agent's eye, fixed at construction.
 */
using UnityEngine;

namespace Assets.IntenseTPS.Scripts.AI.AIMemInfos
{
    public class AIMemInfoVisionSensorEyeInfo : AIMemInfo
    {
        public Transform EyeTransform { get; private set; }

        public AIMemInfoVisionSensorEyeInfo(Transform _eye)
        {
            EyeTransform = _eye;
        }
    }
}
