/*
 * Per-layer third-person camera state: the props, follow and move references, and flags, with both
 * flags starting true. Setting Cam_Props invokes OnSwitchProps. The constructor sets Cam_Props
 * before any handler can be attached, so the callback fires only on later swaps.
 */
using System;
using UnityEngine;

namespace Assets.IntenseTPS.Scripts.Controllers.GameCameras.Cameras
{
    public class ThirdPersonCamController
    {
        private ThirdPersonCamProps CamProps;
        public Transform followTransform { get; set; }
        public Transform moveReference { get; set; }

        public bool CanGetRotateInput { get; set; }
        public bool CanWallDetect { get; set; }
        public float AdditionalY { get; set; }

        public ThirdPersonCamProps Cam_Props
        {
            get => CamProps;
            set
            {
                CamProps = value;
                OnSwitchProps?.Invoke();
            }
        }

        public Action OnSwitchProps { get; set; }

        public ThirdPersonCamController(ThirdPersonCamProps _camProps)
        {
            Cam_Props = _camProps;

            CanGetRotateInput = true;
            CanWallDetect = true;
            AdditionalY = 0;
        }
    }
}
