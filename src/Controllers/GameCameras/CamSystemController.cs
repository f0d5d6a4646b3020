/*
 * Turns one camera props asset into a controller for one mode. The constructor checks the exact
 * runtime type of the props, builds only the matching third-person, first-person or focus
 * controller, and records that mode in CamMode. With null props it keeps only the third-person
 * camera references, leaves every controller null, and leaves CamMode at its default value.
 */
using Assets.IntenseTPS.Scripts.Controllers.GameCameras.Cameras;
using UnityEngine;

namespace Assets.IntenseTPS.Scripts.Controllers.GameCameras
{
    public class CamSystemController
    {
        public ThirdPersonCamera ThirdPersonCamera { get; private set; }

        public Transform ThirdPersonCamT { get; private set; }

        public ThirdPersonCamController ThirdPersonController { get; private set; }

        public FirstPersonController FirstPersonController { get; private set; }

        public FocusController FocusController { get; private set; }

        public CameraMode CamMode { get; private set; }

        public CamSystemController(ScriptableCamPropsBase _camProps, ThirdPersonCamera _thirdPersonCam)
        {
            ThirdPersonCamera = _thirdPersonCam;
            ThirdPersonCamT = _thirdPersonCam.transform;

            if (_camProps == null)
            {
                return;
            }

            // The comparison is on the exact type, so a subclass of one of these props types
            // matches no branch and leaves all controllers null.
            if (_camProps.GetType() == typeof(ThirdPersonCamProps))
            {
                CamMode = CameraMode.THIRDPERSON;
                ThirdPersonController = new ThirdPersonCamController(_camProps as ThirdPersonCamProps);
            }
            else if (_camProps.GetType() == typeof(FirstPersonCamProps))
            {
                CamMode = CameraMode.FIRSTPERSON;
                FirstPersonController = new FirstPersonController(_camProps as FirstPersonCamProps);
            }
            else if (_camProps.GetType() == typeof(FocusCamProps))
            {
                CamMode = CameraMode.FOCUS;
                FocusController = new FocusController(_camProps as FocusCamProps);
            }
        }
    }
}
