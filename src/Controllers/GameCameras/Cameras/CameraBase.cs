/*
 * Base for the game's camera components. It holds the Unity Camera and an IsActive flag, and
 * enabling or disabling sets that flag and the camera's draw depth, skipping the depth when no
 * Camera is assigned. AddCameraShake does nothing unless a subclass overrides it.
 */
using Assets.IntenseTPS.Scripts.Controllers.GameCameras.Cameras.CameraShakers;
using UnityEngine;

namespace Assets.IntenseTPS.Scripts.Controllers.GameCameras.Cameras
{
    public class CameraBase : MonoBehaviour
    {
        [SerializeField] protected Camera cam;

        public bool IsActive { get; protected set; }

        public Camera Cam
        {
            get => cam;
            set => cam = value;
        }

        public virtual void DisableCamera(float camDepth = -1)
        {
            IsActive = false;

            if (Cam)
            {
                Cam.depth = camDepth;
            }
        }

        public virtual void EnableCamera(float camDepth = 1)
        {
            IsActive = true;

            if (Cam)
            {
                Cam.depth = camDepth;
            }
        }

        public virtual void AddCameraShake(CamShakerBase camShaker)
        {
        }
    }
}
