/*
 * Holds the runtime targets and weights for one limb IK chain. Position, rotation and hint each
 * come from a Transform when one is assigned and otherwise from the stored value; GetTargetPosRot
 * resolves them on every call. SetHandIKTargetWeightsPosRot sets either the hint weight alone or
 * the position and rotation weights together.
 */
using System;
using UnityEngine;

namespace Assets.IntenseTPS.Scripts.Controllers.Humanoid.LimbIK
{
    public sealed class LimbIKController
    {
        public Action OnIKDisableFinish;

        public LimbIKProps SerializedProps { get; private set; }

        public bool LimbIKEnabled { get; set; }

        public Transform TargetPosTransform { get; set; }

        public Vector3 TargetPos { get; set; }

        public Transform TargetRotTransform { get; set; }

        public Quaternion TargetRot { get; set; }

        public Transform HintTargetPosTransform { get; set; }

        public Vector3 HintPos { get; set; }

        public float HintTargetWeight { get; set; }
        public float PosTargetWeight { get; set; }
        public float RotTargetWeight { get; set; }

        public LimbIKController(LimbIKProps _props)
        {
            LimbIKEnabled = true;
            SerializedProps = _props;
        }

        /// <summary>
        /// A destroyed Transform tests false here, so the stored value is used instead.
        /// </summary>
        public void GetTargetPosRot(out Vector3 pos, out Quaternion rot, out Vector3 hintPos)
        {
            pos = TargetPosTransform ? TargetPosTransform.position : TargetPos;
            rot = TargetRotTransform ? TargetRotTransform.rotation : TargetRot;
            hintPos = HintTargetPosTransform ? HintTargetPosTransform.position : HintPos;
        }

        public void SetHandIKTargetWeightsPosRot(float _target, bool isHint = false)
        {
            if (isHint)
            {
                HintTargetWeight = _target;
                return;
            }

            PosTargetWeight = _target;
            RotTargetWeight = _target;
        }
    }
}
