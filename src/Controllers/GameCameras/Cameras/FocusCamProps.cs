/*
 * Focus camera settings: local offsets for the move and look targets, and SmoothDamp times for
 * position and rotation.
 */
using UnityEngine;

namespace Assets.IntenseTPS.Scripts.Controllers.GameCameras.Cameras
{
    public class FocusCamProps : ScriptableCamPropsBase
    {
        public Vector3 focusedTransformOffset;
        public Vector3 lerpedTransformOffset;
        public float lerpPosDampTime = 0.2f;
        public float lerpRotDampTime = 0.2f;
    }
}
