/*
 * Manages camera controllers that override each other by id and priority through the
 * LayersController inherited from LayeredManagerBase, and copies each change onto the matching
 * camera's own controller layers. On Awake, CamStartUp reads the UI and third-person cameras from
 * PlayerSlot, builds a start controller and enables the third-person camera. OverrideController
 * and ReleaseController first update the manager's layers, then pass the same id to the camera for
 * the controller's mode, then take LayersController.LastValue as the active controller. Each
 * LateUpdate copies the active mode's field of view onto the UI camera.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.IntenseTPS.Scripts.Common;
using Assets.IntenseTPS.Scripts.Controllers.GameCameras.Cameras;
using UnityEngine;

namespace Assets.IntenseTPS.Scripts.Controllers.GameCameras
{
    public class CameraManager : LayeredManagerBase<CamSystemController>
    {
        /// <summary>
        /// Selects whose DefaultProps GetStartController loads when LoadDefCam is true.
        /// </summary>
        [HideInInspector] private CameraMode startCamMode;

        [HideInInspector] public ThirdPersonCamera thirdPersonCam;

        [HideInInspector] private FirstPersonCamera firstPersonCam;

        [HideInInspector] private FocusCamera focusCam;

        [HideInInspector] private Camera uiCamera;

        /// <summary>
        /// Props that CreateController searches by ID; if IDs repeat, the first match in list order
        /// is used.
        /// </summary>
        [SerializeField]
        private List<ThirdPersonCamProps> _predefinedThirdPersonCamProps;

        [HideInInspector]
        private List<FirstPersonCamProps>
            _predefinedFirstPersonCamProps;

        [HideInInspector] private List<FocusCamProps> _predefinedFocusCamProps;

        /// <summary>
        /// Mode of the active controller, which decides whose field of view LateUpdate copies.
        /// </summary>
        private CameraMode CurrentCameraMode => controller.CamMode;

        public ThirdPersonCamera ThirdPersonCam => thirdPersonCam;

        /// <summary>
        /// Transform of the real Camera component, not of the wrapper object that ThirdPersonCam
        /// returns; it is null when either is missing.
        /// </summary>
        public Transform ThirdPersonRealCamTransform
        {
            get
            {
                if (!thirdPersonCam || !thirdPersonCam.Cam)
                {
                    return null;
                }

                return thirdPersonCam.Cam.transform;
            }
        }

        /// <summary>
        /// When false, GetStartController passes null props, so the start controller has no
        /// per-mode controller.
        /// </summary>
        public bool LoadDefCam = true;
        /// <summary>
        /// Depths passed to EnableCamera or DisableCamera; in Unity a camera with a higher depth
        /// draws over one with a lower depth.
        /// </summary>
        private static readonly int enableCameraDepth = 1;
        private static readonly int disabledCameraDepth = -1;

        private void Awake()
        {
            CamStartUp();
        }

        /// <summary>
        /// Order matters here: the references must come from PlayerSlot and the third-person camera
        /// must be started before GetStartController runs, because that method reads
        /// thirdPersonCam.DefaultProps and passes thirdPersonCam into the new controller.
        /// </summary>
        public void CamStartUp()
        {
            var player_slot = PlayerSlot.Instance;
            this.uiCamera = player_slot.uiCamera;
            this.thirdPersonCam = player_slot.tpsCamera;
            thirdPersonCam.StartUp(this.transform);

            // The minimap is given the third-person camera's transform.
            MainUI.Instance.miniMap.Cam = thirdPersonCam.transform;

            // Missing references are only logged and startup goes on; later methods guard their
            // own access with null checks.
            if (!thirdPersonCam || !uiCamera)
            {
                Debug.Log("References not found" + GetType().Name);
            }

            // The start controller goes to the base class, then SwitchToCamera enables the
            // third-person camera and attaches the UI camera to it.
            StartUp(GetStartController());

            SwitchToCamera();
        }

        /// <summary>
        /// Copies the field of view only when the active mode's camera and its Cam exist; otherwise
        /// the UI camera keeps its last value. For example, in THIRDPERSON with a Cam at 60,
        /// uiCamera.fieldOfView becomes 60. With no UI camera, nothing happens.
        /// </summary>
        private void LateUpdate()
        {
            if (!uiCamera)
            {
                return;
            }

            switch (CurrentCameraMode)
            {
                case CameraMode.THIRDPERSON:
                {
                    if (thirdPersonCam && thirdPersonCam.Cam)
                    {
                        uiCamera.fieldOfView = thirdPersonCam.Cam.fieldOfView;
                    }

                    break;
                }

                case CameraMode.FIRSTPERSON:
                {
                    if (firstPersonCam && firstPersonCam.Cam)
                    {
                        uiCamera.fieldOfView = firstPersonCam.Cam.fieldOfView;
                    }

                    break;
                }

                case CameraMode.FOCUS:
                {
                    if (focusCam && focusCam.Cam)
                    {
                        uiCamera.fieldOfView = focusCam.Cam.fieldOfView;
                    }

                    break;
                }
            }
        }

        /// <summary>
        /// Calls RestCamera on the third-person camera when the manager is destroyed.
        /// </summary>
        private void OnDestroy()
        {
            thirdPersonCam.RestCamera();
        }

        /// <summary>
        /// When LoadDefCam is set and the camera for startCamMode exists, this uses that camera's
        /// DefaultProps; otherwise camProps stays null. A CamSystemController is returned in every
        /// case, but with null props it has no per-mode controller.
        /// </summary>
        private CamSystemController GetStartController()
        {
            ScriptableCamPropsBase camProps = null;
            if (LoadDefCam)
            {
                switch (startCamMode)
                {
                    case CameraMode.THIRDPERSON:
                    {
                        if (thirdPersonCam)
                        {
                            camProps = thirdPersonCam.DefaultProps;
                        }

                        break;
                    }

                    case CameraMode.FIRSTPERSON:
                    {
                        if (firstPersonCam)
                        {
                            camProps = firstPersonCam.DefaultProps;
                        }

                        break;
                    }

                    case CameraMode.FOCUS:
                    {
                        if (focusCam)
                        {
                            camProps = focusCam.DefaultProps;
                        }

                        break;
                    }
                }
            }

            return new CamSystemController(camProps, thirdPersonCam);
        }

        /// <summary>
        /// Adds the layer _id at _priority and mirrors it onto the matching camera. It then
        /// re-reads LastValue, so the active controller is whatever the layers put last, which is
        /// not always the one just added. _delay is not used here. A null controller is only logged
        /// and changes nothing.
        /// </summary>
        public override void OverrideController(string _id, short _priority, CamSystemController _controller,
            float _delay = 0)
        {
            if (_controller == null)
            {
                Debug.Log("Controller is null...");
                return;
            }

            LayersController.Override(_id, _priority, _controller);
            OverrideOrReleaseMatchingCam(_id, _priority, _controller, true);
            controller = LayersController.LastValue;

            SwitchToCamera();
        }

        public override void ReleaseController(string _id, float _delay = 0)
        {
            // The layer's priority and controller are looked up before Release removes them,
            // because OverrideOrReleaseMatchingCam needs the controller's CamMode to know which
            // camera to release from. An unknown id skips the camera step but still reaches
            // Release and re-reads LastValue.
            if (LayersController.Contains(_id))
            {
                var layer = LayersController.Layers.First(x => x.Key == _id);
                OverrideOrReleaseMatchingCam(layer.Key, layer.Priority, layer.Value, false);
            }

            LayersController.Release(_id);
            controller = LayersController.LastValue;

            SwitchToCamera();
        }

        /// <summary>
        /// Works the same whatever CurrentCameraMode is: it enables the third-person camera at
        /// depth 1 and makes it the UI camera's parent. It then zeroes the UI camera's local
        /// position and rotation so that it sits exactly on its parent.
        /// </summary>
        private void SwitchToCamera()
        {
            if (thirdPersonCam && thirdPersonCam.Cam)
            {
                thirdPersonCam.EnableCamera(enableCameraDepth);
                if (uiCamera)
                {
                    uiCamera.transform.SetParent(thirdPersonCam.transform);
                }
            }

            if (uiCamera)
            {
                uiCamera.transform.localPosition = Vector3.zero;
                uiCamera.transform.localRotation = Quaternion.identity;
            }
        }

        /// <summary>
        /// Sends an override or release for the same id to the layer stack of the camera that
        /// matches the controller's mode. Nothing happens when that mode's controller is null, as
        /// with a controller built from null props, or when the target camera or its layers are
        /// missing.
        /// </summary>
        private void OverrideOrReleaseMatchingCam(string _id, short _priority, CamSystemController _controller,
            bool _isOverride)
        {
            switch (_controller.CamMode)
            {
                case CameraMode.THIRDPERSON:
                {
                    if (_controller.ThirdPersonController != null && thirdPersonCam &&
                        thirdPersonCam.CamControllerLayers != null)
                    {
                        if (_isOverride)
                        {
                            thirdPersonCam.CamControllerLayers.Override(_id, _priority,
                                _controller.ThirdPersonController);
                        }
                        else
                        {
                            thirdPersonCam.CamControllerLayers.Release(_id);
                        }
                    }

                    break;
                }

                case CameraMode.FIRSTPERSON:
                {
                    if (_controller.FirstPersonController != null && firstPersonCam &&
                        firstPersonCam.CamControllerLayers != null)
                    {
                        if (_isOverride)
                        {
                            firstPersonCam.CamControllerLayers.Override(_id, _priority,
                                _controller.FirstPersonController);
                        }
                        else
                        {
                            firstPersonCam.CamControllerLayers.Release(_id);
                        }
                    }

                    break;
                }

                case CameraMode.FOCUS:
                {
                    if (_controller.FocusController != null && focusCam && focusCam.CamControllerLayers != null)
                    {
                        if (_isOverride)
                        {
                            focusCam.CamControllerLayers.Override(_id, _priority, _controller.FocusController);
                        }
                        else
                        {
                            focusCam.CamControllerLayers.Release(_id);
                        }
                    }

                    break;
                }
            }
        }

        /// <summary>
        /// Returns the first predefined props whose ID equals propsID, or null when the list is
        /// null or nothing matches. It looks up an existing asset and creates nothing.
        /// </summary>
        private ThirdPersonCamProps CreateThirdPersonPropsWithPredefinedID(string propsID)
        {
            if (_predefinedThirdPersonCamProps == null)
            {
                return null;
            }

            return _predefinedThirdPersonCamProps.FirstOrDefault(x => x.ID == propsID);
        }

        private FirstPersonCamProps CreateFirstPersonPropsWithPredefinedID(string propsID)
        {
            if (_predefinedFirstPersonCamProps == null)
            {
                return null;
            }

            return _predefinedFirstPersonCamProps.FirstOrDefault(x => x.ID == propsID);
        }

        private FocusCamProps CreateFocusPropsWithPredefinedID(string propsID)
        {
            if (_predefinedFocusCamProps == null)
            {
                return null;
            }

            return _predefinedFocusCamProps.FirstOrDefault(x => x.ID == propsID);
        }

        /// <summary>
        /// Uses _message as the props ID. An empty message returns null, and THIRDPERSON or any
        /// other mode falls through to the third-person list. When no props match, the result is
        /// built from null props: for example, CreateController(FOCUS, "x") with no focus entry "x"
        /// gives a controller with no FocusController, which OverrideController accepts while its
        /// camera step does nothing.
        /// </summary>
        public CamSystemController CreateController(CameraMode _camMode, string _message = "")
        {
            if (_message == "")
            {
                return null;
            }

            if (_camMode == CameraMode.FIRSTPERSON)
            {
                return new CamSystemController(CreateFirstPersonPropsWithPredefinedID(_message), thirdPersonCam);
            }

            if (_camMode == CameraMode.FOCUS)
            {
                return new CamSystemController(CreateFocusPropsWithPredefinedID(_message), thirdPersonCam);
            }

            return new CamSystemController(CreateThirdPersonPropsWithPredefinedID(_message), thirdPersonCam);
        }
    }
}
