/*
 * First-person camera settings asset: the follow offset, the angle limits that FirstPersonCamera
 * clamps around its start rotation, and lerp speeds for position and rotation.
 */
using UnityEngine;

namespace Assets.IntenseTPS.Scripts.Controllers.GameCameras.Cameras
{
    public class FirstPersonCamProps : ScriptableCamPropsBase
    {
        public Vector3 fpsLookCamOffset;
        public Vector2 limitFPSHorizontalAngle = new Vector2(-90, 90);
        public Vector2 limitFPSVerticalAngle = new Vector2(-90, 90);

        public float
            rotationTransitionLerpSpeed = 10;

        public float positionTransitionLerpSpeed = 10;
    }
}
