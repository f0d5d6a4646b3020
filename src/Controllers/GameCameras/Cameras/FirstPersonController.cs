/*
 * Per-layer first-person state that FirstPersonCamera reads: the props, a follow transform or a
 * fallback position, and the start yaw and pitch applied when the camera is enabled.
 */
using UnityEngine;

namespace Assets.IntenseTPS.Scripts.Controllers.GameCameras.Cameras
{
    public class FirstPersonController
    {
        public Transform FollowTransform { get; set; }

        public Vector3 FollowPos { get; set; }

        public FirstPersonCamProps CamProps { get; private set; }

        public Vector2 StartRotationsHV { get; set; }

        public FirstPersonController(FirstPersonCamProps _camProps)
        {
            CamProps = _camProps;
        }
    }
}
