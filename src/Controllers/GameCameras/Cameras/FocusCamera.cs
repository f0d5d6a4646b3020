/*
 * Focus camera that each Update smooth-damps its position toward a move target and its rotation
 * toward a look target, both taken from the last controller in CamControllerLayers. A target is a
 * transform plus the props offset when that transform is set, and otherwise the plain position.
 * EnableCamera moves the camera straight to the controller's StartPosition, and smoothing goes on
 * from there.
 */
using Assets.IntenseTPS.Scripts.Common;
using Assets.IntenseTPS.Scripts.Other;
using UnityEngine;

namespace Assets.IntenseTPS.Scripts.Controllers.GameCameras.Cameras
{
    public class FocusCamera : CameraBase
    {
        [SerializeField] private FocusCamProps defaultProps;

        public FocusCamProps DefaultProps => defaultProps;

        public LayersWithDefValue<FocusController> CamControllerLayers { get; set; }

        /// <summary>
        /// SmoothDamp velocity state kept between frames; it must persist across frames for the
        /// damping to work.
        /// </summary>
        private Vector3 posVel, rotVel;
        private Quaternion lerperQ;

        public override void EnableCamera(float camDepth = 1)
        {
            base.EnableCamera(camDepth);

            transform.position = CamControllerLayers.LastValue.StartPosition;
        }

        private void Awake()
        {
            IsActive = true;

            CamControllerLayers = new LayersWithDefValue<FocusController>(new FocusController(defaultProps));

            Cam = GetComponent<Camera>();
        }

        private void Update()
        {
            if (!IsActive)
            {
                return;
            }

            var focus = CamControllerLayers.LastValue;

            var lerpedTransform = focus.LerpToTransform
                ? focus.LerpToTransform.TransformPoint(focus.CamProps.lerpedTransformOffset)
                : focus.LerpToPos;
            var focusedTransform = focus.FocusToTransform
                ? focus.FocusToTransform.TransformPoint(focus.CamProps.focusedTransformOffset)
                : focus.FocusToPos;

            // When the camera sits exactly on the look target the direction is zero, so a tiny
            // offset is added to give LookRotation a usable direction.
            var lookQ = Quaternion.LookRotation(
                (-transform.position + focusedTransform) == Vector3.zero
                    ? (-transform.position + focusedTransform) + Vector3.one * 0.0001f
                    : (-transform.position + focusedTransform), transform.up);
            transform.position = Vector3.SmoothDamp(transform.position, lerpedTransform, ref posVel,
                focus.CamProps.lerpPosDampTime);
            transform.rotation = ExtensionsUnity.QuaternionSmoothDamp(transform.rotation, lookQ, ref lerperQ,
                focus.CamProps.lerpRotDampTime, Time.deltaTime);
        }
    }
}
