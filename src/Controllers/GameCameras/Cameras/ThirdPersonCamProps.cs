/*
 * Read-only third-person camera settings asset. Its serialized fields are exposed through getters
 * and hold up, mid and down offsets, extra vertical rotation, damp times, vertical rotation limits
 * and the field of view.
 */
using UnityEngine;

namespace Assets.IntenseTPS.Scripts.Controllers.GameCameras.Cameras
{
    public class ThirdPersonCamProps : ScriptableCamPropsBase
    {
        [SerializeField] private Vector3 thirdPersonOffsetUp;
        [SerializeField] private Vector3 thirdPersonOffsetMid;
        [SerializeField] private Vector3 thirdPersonOffsetDown;

        [SerializeField] private float additionalVerticalRotationUp;
        [SerializeField] private float additionalVerticalRotationDown;
        /// <summary>
        /// Only the side and offset switch damp times have non-zero defaults (0.1). The position,
        /// rotation and both field-of-view damp times default to 0 unless the asset sets them.
        /// </summary>
        [SerializeField] private float sideSwitchDampTime = 0.1f;
        [SerializeField] private float offsetSwitchDampTime = 0.1f;
        [SerializeField] private float positionDampTime;
        [SerializeField] private float rotationDampTime;
        [SerializeField] private float fieldOfViewDampTime;
        [SerializeField] private float fieldOfViewDampTimeDown;

        /// <summary>
        /// The default limits are 50 for up and -50 for down, in that order within the vector.
        /// </summary>
        [SerializeField] private Vector2 verticalRotationLimitsUpDown = new Vector2(50, -50);
        /// <summary>
        /// The default field of view is 60.
        /// </summary>
        [SerializeField] private float fieldOfView = 60;

        public Vector3 ThirdPersonOffsetUp => thirdPersonOffsetUp;

        public Vector3 ThirdPersonOffsetMid => thirdPersonOffsetMid;

        public Vector3 ThirdPersonOffsetDown => thirdPersonOffsetDown;

        public float AdditionalVerticalRotationUp => additionalVerticalRotationUp;

        public float AdditionalVerticalRotationDown => additionalVerticalRotationDown;

        public float OffsetSwitchDampTime => offsetSwitchDampTime;

        public float SideSwitchDampTime => sideSwitchDampTime;

        public float PositionDampTime => positionDampTime;

        public float RotationDampTime => rotationDampTime;

        public Vector2 VerticalRotationLimitsUpDown => verticalRotationLimitsUpDown;

        public float FieldOfView => fieldOfView;

        public float FieldOfViewDampTime => fieldOfViewDampTime;

        public float FieldOfViewDampTimeDown => fieldOfViewDampTimeDown;
    }
}
