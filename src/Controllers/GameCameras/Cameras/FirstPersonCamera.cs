/*
 * First-person camera that follows the active controller's target and turns with mouse input
 * within limits set around a start rotation. Awake builds the layer stack with a default
 * controller made from defaultProps. Each LateUpdate takes the last layer's controller and props,
 * lerps the position, and rebuilds the rotation from the summed yaw and pitch. EnableCamera resets
 * those angles to the controller's StartRotationsHV.
 */
using Assets.IntenseTPS.Scripts.Common;
using Assets.IntenseTPS.Scripts.Controls;
using UnityEngine;

namespace Assets.IntenseTPS.Scripts.Controllers.GameCameras.Cameras
{
    public class FirstPersonCamera : CameraBase
    {
        [SerializeField] private UserInput userInput;

        [SerializeField] private Transform defaultFollowTransform;

        [SerializeField] private FirstPersonCamProps defaultProps;

        private float fpsStartHorizontalRot;
        private float fpsCurHorizontalRot;
        private float fpsStartVerticalRot;
        private float fpsCurVerticalRot;

        /// <summary>
        /// Degrees added per unit of mouse input: x scales yaw and y scales pitch.
        /// </summary>
        public Vector2 sensitivityMultiplier = new Vector2(250f, 125f);
        /// <summary>
        /// Mouse values above these are capped before scaling; negative values are not capped.
        /// </summary>
        public Vector2 ignoreFPSMouseBiggerThanXY = new Vector2(2.5f, 2.5f);

        public FirstPersonCamProps DefaultProps => defaultProps;
        public LayersWithDefValue<FirstPersonController> CamControllerLayers { get; set; }

        public override void EnableCamera(float camDepth = 1)
        {
            base.EnableCamera(camDepth);

            // The view starts at the start rotations, which become the centre of the clamp in LateUpdate.
            SetStartRotations(CamControllerLayers.LastValue.StartRotationsHV);
        }

        private void Awake()
        {
            IsActive = true;

            CamControllerLayers = new LayersWithDefValue<FirstPersonController>(new FirstPersonController(defaultProps));
            CamControllerLayers.LastValue.FollowTransform = defaultFollowTransform;

            Cam = GetComponent<Camera>();

            if (!userInput)
            {
                userInput = GetComponentInParent<UserInput>();
            }
        }

        private void LateUpdate()
        {
            if (!IsActive)
            {
                return;
            }

            var fps = CamControllerLayers.LastValue;
            var props = CamControllerLayers.LastValue.CamProps;

            // Each frame covers deltaTime times the speed of the remaining gap; at speed 10 and
            // 0.016 s that is 16%. The offset is applied in the follow transform's local space, or
            // added in world space to FollowPos when there is no transform.
            transform.position = Vector3.Lerp(transform.position,
                fps.FollowTransform
                    ? fps.FollowTransform.TransformPoint(props.fpsLookCamOffset)
                    : fps.FollowPos + props.fpsLookCamOffset, Time.deltaTime * props.positionTransitionLerpSpeed);

            if (userInput)
            {
                // Example: MouseX 3 is capped to 2.5 and adds 2.5 * 250 = 625 degrees of yaw.
                // Pitch is subtracted, so a positive MouseY tilts the view up.
                fpsCurHorizontalRot += (userInput.MouseX > ignoreFPSMouseBiggerThanXY.x
                    ? ignoreFPSMouseBiggerThanXY.x
                    : userInput.MouseX) * sensitivityMultiplier.x;
                fpsCurVerticalRot -= (userInput.MouseY > ignoreFPSMouseBiggerThanXY.y
                    ? ignoreFPSMouseBiggerThanXY.y
                    : userInput.MouseY) * sensitivityMultiplier.y;
            }

            // Yaw uses only limitFPSHorizontalAngle.y, as a symmetric range; pitch uses only
            // limitFPSVerticalAngle.x, whose sign sets the bounds. With x = -90 and a start of 0,
            // pitch stays within [-90, 90].
            fpsCurHorizontalRot = Mathf.Clamp(fpsCurHorizontalRot, fpsStartHorizontalRot - props.limitFPSHorizontalAngle.y,
                fpsStartHorizontalRot + props.limitFPSHorizontalAngle.y);
            fpsCurVerticalRot = Mathf.Clamp(fpsCurVerticalRot, fpsStartVerticalRot + props.limitFPSVerticalAngle.x,
                fpsStartVerticalRot - props.limitFPSVerticalAngle.x);

            transform.rotation = Quaternion.Euler(fpsCurVerticalRot, fpsCurHorizontalRot, 0);
        }

        /// <summary>
        /// Sets both the centre of the clamp and the current angles (x is yaw, y is pitch), so the
        /// view jumps to _rots on the next LateUpdate.
        /// </summary>
        public void SetStartRotations(Vector2 _rots)
        {
            fpsStartHorizontalRot = fpsCurHorizontalRot = _rots.x;
            fpsStartVerticalRot = fpsCurVerticalRot = _rots.y;
        }
    }
}
