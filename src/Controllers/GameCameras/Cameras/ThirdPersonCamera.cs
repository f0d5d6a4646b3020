using System.Collections.Generic;
using Assets.IntenseTPS.Scripts.Common;
using Assets.IntenseTPS.Scripts.Controllers.GameCameras.Cameras.CameraShakers;
using Assets.IntenseTPS.Scripts.Controls;
using Assets.IntenseTPS.Scripts.Other;
using UnityEngine;

namespace Assets.IntenseTPS.Scripts.Controllers.GameCameras.Cameras
{
    /// <summary>
    /// The shared orbit camera of whatever the player controls. StartUp binds it to a character or a
    /// car; the winning layer of CamControllerLayers gives the props it follows with.
    /// </summary>
    public class ThirdPersonCamera : CameraBase
    {
        [SerializeField] private ThirdPersonCamProps defaultProps;

        public Vector2 sensitivityMultiplier = new Vector2(250f, 125f);

        /// <summary>
        /// Walls on these layers pull the camera in towards the followed transform.
        /// </summary>
        [SerializeField] private LayerMask wallDetectMask;
        [SerializeField] private float wallDetectRadius = 0.2f;

        private Transform target;
        private UserInput userInput;
        private Transform moveReference;
        private bool freeLook;

        private float horizontalRotation;
        private float verticalRotation;
        private Vector2 startRotations;

        private Vector3 pivot, pivotVel;
        private Vector3 offset, offsetVel;
        private float side = 1, sideVel;
        private Quaternion viewDamped = Quaternion.identity, rotationVel;
        private float fovVel;
        private float fovOverride;

        private List<KeyValuePair<CamShakerBase, float>> shakes = new List<KeyValuePair<CamShakerBase, float>>();

        public ThirdPersonCamProps DefaultProps => defaultProps;

        public LayersWithDefValue<ThirdPersonCamController> CamControllerLayers { get; private set; }

        /// <summary>
        /// Mirrors the horizontal offset to the other shoulder.
        /// </summary>
        public bool SideSwitched { get; set; }

        /// <summary>
        /// While false, mouse input does not turn the camera.
        /// </summary>
        [HideInInspector] public bool canRotate = true;

        /// <summary>
        /// True while the camera looks through FpsFollowTransform (a weapon's sight) instead of orbiting.
        /// </summary>
        public bool fps { get; private set; }

        public Transform FpsFollowTransform { get; set; }

        /// <summary>
        /// x = yaw, y = pitch. Setting it turns the camera there at once.
        /// </summary>
        public Vector2 startRotationsHV
        {
            get => startRotations;
            set
            {
                startRotations = value;
                horizontalRotation = value.x;
                verticalRotation = Mathf.DeltaAngle(0, value.y);
                viewDamped = Quaternion.Euler(verticalRotation, horizontalRotation, 0);
            }
        }

        /// <summary>
        /// The pitch in degrees, negative when looking up.
        /// </summary>
        public float VerticalRotation => verticalRotation;

        private ThirdPersonCamProps CurrentProps
        {
            get
            {
                var props = CamControllerLayers.LastValue.Cam_Props;
                return props ? props : defaultProps;
            }
        }

        private void Awake()
        {
            if (!Cam)
            {
                Cam = GetComponentInChildren<Camera>();
            }

            ResetLayers();
        }

        /// <summary>
        /// x = the highest angle the camera can look up to, y = the lowest (negative, looking down).
        /// </summary>
        public Vector2 GetVerticalLimitsMaxMin()
        {
            var props = CurrentProps;
            if (!props)
            {
                return new Vector2(50, -50);
            }

            return new Vector2(props.VerticalRotationLimitsUpDown.x + props.AdditionalVerticalRotationUp,
                props.VerticalRotationLimitsUpDown.y - props.AdditionalVerticalRotationDown);
        }

        /// <summary>
        /// Binds the camera to the controlled object: it follows it and reads mouse input from its
        /// UserInput. The layers start again from the default props.
        /// </summary>
        public void StartUp(Transform _target)
        {
            target = _target;
            userInput = _target.GetComponent<UserInput>();
            moveReference = PlayerSlot.Instance ? PlayerSlot.Instance.moveRefer : null;
            ResetLayers();

            horizontalRotation = _target.eulerAngles.y;
            verticalRotation = 0;
            pivot = _target.position;
            pivotVel = Vector3.zero;
            viewDamped = Quaternion.Euler(0, horizontalRotation, 0);
            offset = CurrentProps ? CurrentProps.ThirdPersonOffsetMid : Vector3.zero;
            offsetVel = Vector3.zero;
        }

        /// <summary>
        /// Unbinds the camera when the controlled object goes away. It stays where it is.
        /// </summary>
        public void RestCamera()
        {
            target = null;
            userInput = null;
            fps = false;
            FpsFollowTransform = null;
            fovOverride = 0;
            SideSwitched = false;
            side = 1;
            shakes.Clear();
            ResetLayers();
        }

        /// <summary>
        /// On, mouse input is left to the cursor and the camera keeps its view (pause and menus).
        /// </summary>
        public void FreeLook(bool _on)
        {
            freeLook = _on;
        }

        public void FpsCam(bool _on)
        {
            fps = _on;
        }

        /// <summary>
        /// On, the field of view is held at _fov instead of the props' value. Off, the props' value
        /// comes back, damped from _fov when it is above zero, or from the current one.
        /// </summary>
        public void ChangeFov(float _fov, bool _on)
        {
            if (_on)
            {
                fovOverride = _fov;
                return;
            }

            fovOverride = 0;
            if (_fov > 0 && Cam)
            {
                Cam.fieldOfView = _fov;
                fovVel = 0;
            }
        }

        public override void AddCameraShake(CamShakerBase camShaker)
        {
            if (camShaker)
            {
                shakes.Add(new KeyValuePair<CamShakerBase, float>(camShaker, Time.time));
            }
        }

        private void ResetLayers()
        {
            CamControllerLayers = new LayersWithDefValue<ThirdPersonCamController>(new ThirdPersonCamController(defaultProps));
        }

        private void LateUpdate()
        {
            if (!IsActive || !target)
            {
                return;
            }

            var controller = CamControllerLayers.LastValue;
            if (!controller.followTransform)
            {
                controller.followTransform = target;
            }
            if (!controller.moveReference)
            {
                controller.moveReference = moveReference;
            }

            var props = CurrentProps;
            if (!props)
            {
                return;
            }

            if (userInput && canRotate && !freeLook && controller.CanGetRotateInput)
            {
                horizontalRotation += userInput.MouseX * sensitivityMultiplier.x;
                verticalRotation -= userInput.MouseY * sensitivityMultiplier.y;
            }

            Vector2 limits = GetVerticalLimitsMaxMin();
            verticalRotation = Mathf.Clamp(verticalRotation, -limits.x, -limits.y);
            horizontalRotation = Mathf.Repeat(horizontalRotation, 360);

            // Looking up blends the mid offset towards the up offset, looking down towards the down one.
            float up = -verticalRotation;
            Vector3 targetOffset = up >= 0
                ? Vector3.Lerp(props.ThirdPersonOffsetMid, props.ThirdPersonOffsetUp, limits.x > 0 ? up / limits.x : 0)
                : Vector3.Lerp(props.ThirdPersonOffsetMid, props.ThirdPersonOffsetDown, limits.y < 0 ? up / limits.y : 0);
            offset = Vector3.SmoothDamp(offset, targetOffset, ref offsetVel, props.OffsetSwitchDampTime);
            side = Mathf.SmoothDamp(side, SideSwitched ? -1 : 1, ref sideVel, props.SideSwitchDampTime);

            Vector3 curOffset = new Vector3(offset.x * side, offset.y + controller.AdditionalY, offset.z);
            pivot = Vector3.SmoothDamp(pivot, controller.followTransform.position, ref pivotVel, props.PositionDampTime);

            Quaternion viewRotation = Quaternion.Euler(verticalRotation, horizontalRotation, 0);
            Vector3 position = pivot + viewRotation * curOffset;

            if (controller.CanWallDetect)
            {
                Vector3 head = pivot + Vector3.up * curOffset.y;
                Vector3 toCam = position - head;
                RaycastHit hit;
                if (toCam != Vector3.zero && Physics.SphereCast(head, wallDetectRadius, toCam.normalized, out hit,
                        toCam.magnitude, wallDetectMask, QueryTriggerInteraction.Ignore))
                {
                    position = head + toCam.normalized * hit.distance;
                }
            }

            if (fps && FpsFollowTransform)
            {
                position = FpsFollowTransform.position;
            }

            Vector3 shake = Vector3.zero;
            shakes.RemoveAll(x => Time.time - x.Value >= x.Key.Duration);
            foreach (var item in shakes)
            {
                shake += item.Key.GetRotation(Time.time - item.Value);
            }

            viewDamped = ExtensionsUnity.QuaternionSmoothDamp(viewDamped, viewRotation, ref rotationVel,
                props.RotationDampTime, Time.deltaTime);
            transform.position = position;
            transform.rotation = viewDamped * Quaternion.Euler(shake);

            if (controller.moveReference)
            {
                controller.moveReference.position = transform.position;
                controller.moveReference.rotation = Quaternion.Euler(0, horizontalRotation, 0);
            }

            if (Cam)
            {
                float fov = fovOverride > 0 ? fovOverride : props.FieldOfView;
                Cam.fieldOfView = Mathf.SmoothDamp(Cam.fieldOfView, fov, ref fovVel,
                    fov > Cam.fieldOfView ? props.FieldOfViewDampTime : props.FieldOfViewDampTimeDown);
            }
        }
    }
}
