/*
 * Per-layer focus state that FocusCamera reads: the props, where to move (LerpToTransform, else
 * LerpToPos), where to look (FocusToTransform, else FocusToPos), and the position used when the
 * camera is enabled.
 */
using UnityEngine;

namespace Assets.IntenseTPS.Scripts.Controllers.GameCameras.Cameras
{
    public class FocusController
    {
        public FocusCamProps CamProps { get; private set; }

        public Transform LerpToTransform { get; set; }

        public Vector3 LerpToPos { get; set; }

        public Transform FocusToTransform { get; set; }

        public Vector3 FocusToPos { get; set; }

        public Vector3 StartPosition { get; set; }

        public FocusController(FocusCamProps _camProps)
        {
            CamProps = _camProps;
        }
    }
}
