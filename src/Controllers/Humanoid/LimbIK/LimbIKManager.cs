/*
 * Drives Animator IK for one limb of a humanoid. Update eases the position, rotation and hint
 * weights toward the active LimbIKController's targets and caches its target pose, and
 * OnAnimatorIK passes both to the Animator for the goal and hint chosen by limbBodyBone.
 * Controllers come from the layered base, which builds them in CreateController. When the base's
 * controller changes, the old controller's weights first fade to zero over a short fixed time, and
 * only then is the new one applied, so two controllers' poses are never mixed.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.IntenseTPS.Scripts.Controllers.Humanoid.LimbIK {
    public class LimbIKManager : LayeredManagerBase<LimbIKController> {
        public enum LimbBodyBone {
            RightHand,
            LeftHand,
            RightFoot,
            LeftFoot
        }

        public LimbBodyBone _LimbBodyBone {
            get { return limbBodyBone; }
        }

        public LimbIKProps DefProps {
            get { return defProps; }
        }

        [SerializeField]
        private LimbBodyBone limbBodyBone;

        [SerializeField]
        private LimbIKProps defProps;

        /// <summary>
        /// Searched by ID in CreateController; it may be left null, and then defProps is used.
        /// </summary>
        [SerializeField]
        List<LimbIKProps> PredefinedLimbIKProps;

        /// <summary>
        /// False while no controller asks for any weight; Update then only polls for a nonzero
        /// target and writes nothing.
        /// </summary>
        bool IKMan_Enabled;

        /// <summary>
        /// Controller whose targets are applied right now; during a switch it lags behind the
        /// base's controller until the fade-out ends.
        /// </summary>
        LimbIKController CurController;

        Animator Animator;

        float CWeightPos;
        float CWeightRot;
        float CWeightHintPos;

        float CWeightPosTarget;
        float CWeightRotTarget;
        float CWeightHintPosTarget;

        /// <summary>
        /// SmoothDamp velocities, one per weight, carried from frame to frame; completing a switch
        /// does not reset them.
        /// </summary>
        float _cWeightPosVel;
        float _cWeightRotVel;
        float _cWeightHintPosVel;

        /// <summary>
        /// Target pose cached by Update, or by an immediate switch, and read back in OnAnimatorIK.
        /// </summary>
        Vector3 cTargPos;
        Quaternion cTargRot;
        Vector3 cTargHintPos;

        /// <summary>
        /// True while the old controller's weights fade to zero before the base's controller takes
        /// over.
        /// </summary>
        bool switchDisabling;

        AvatarIKGoal ikGoal;
        AvatarIKHint ikHint;

        /// <summary>
        /// Weight below which a channel counts as off, both for waking up and for finishing a fade.
        /// </summary>
        static float _ikEps = 0.0002f;
        /// <summary>
        /// Damp time used for every channel during a switch fade-out, in place of the props' enable
        /// and disable times.
        /// </summary>
        static float _switchDisableDampTime = 0.05f;

        void Awake() {
            Animator = GetComponent<Animator>();
            // SetActive(false) does not leave Awake, so the controller setup below still runs for
            // a non-humanoid rig.
            if (!Animator.isHuman) {
                gameObject.SetActive(false);
            }
            CurController = new LimbIKController(defProps);
            SetHintNGoal();
            StartUp(CurController);
            // Both flags start false, so nothing is applied until a target weight above _ikEps
            // appears and LimbIKEnabled is turned on.
            IKMan_Enabled = controller.LimbIKEnabled = false;
        }

        /// <summary>
        /// Maps the serialized limb to its Animator IK goal and the matching elbow or knee hint; it
        /// is only called from Awake, so changing limbBodyBone later does not change the goal.
        /// </summary>
        void SetHintNGoal() {

            switch (limbBodyBone) {
                case LimbBodyBone.RightHand: {
                        ikGoal = AvatarIKGoal.RightHand;
                        ikHint = AvatarIKHint.RightElbow;
                        break;
                    }
                case LimbBodyBone.LeftHand: {
                        ikGoal = AvatarIKGoal.LeftHand;
                        ikHint = AvatarIKHint.LeftElbow;
                        break;
                    }
                case LimbBodyBone.RightFoot: {
                        ikGoal = AvatarIKGoal.RightFoot;
                        ikHint = AvatarIKHint.RightKnee;
                        break;
                    }
                case LimbBodyBone.LeftFoot: {
                        ikGoal = AvatarIKGoal.LeftFoot;
                        ikHint = AvatarIKHint.LeftKnee;
                        break;
                    }
            }

        }

        public void Update() {

            if (!IKMan_Enabled) {

                // Wakes up as soon as any target weight passes _ikEps; because of the return
                // below, smoothing starts on the next frame.
                if (CurController.PosTargetWeight > _ikEps
                    || CurController.RotTargetWeight > _ikEps
                    || CurController.HintTargetWeight > _ikEps) {

                    IKMan_Enabled = true;
                }

                return;
            }


            // Weights and positions.

            if (!controller.LimbIKEnabled || switchDisabling) {

                // A disabled controller or a pending switch drives all three weights toward zero.
                CWeightPosTarget = 0;
                CWeightRotTarget = 0;
                CWeightHintPosTarget = 0;

            }
            else {

                CWeightPosTarget = CurController.PosTargetWeight;
                CWeightRotTarget = CurController.RotTargetWeight;
                CWeightHintPosTarget = CurController.HintTargetWeight;
            }

            float posDampTime = _switchDisableDampTime;
            float rotDampTime = _switchDisableDampTime;
            float hintDampTime = _switchDisableDampTime;

            // Outside a switch, each channel uses its enable time while rising and its disable
            // time while falling. For example, CWeightPos 0.3 with target 1 uses
            // PosEnableDampTime, and with target 0 uses PosDisableDampTime.
            if (!switchDisabling) {

                posDampTime = CWeightPos < CWeightPosTarget ?
                CurController.SerializedProps.PosEnableDampTime : CurController.SerializedProps.PosDisableDampTime;
                rotDampTime = CWeightRot < CWeightRotTarget ?
                CurController.SerializedProps.RotEnableDampTime : CurController.SerializedProps.RotDisableDampTime;
                hintDampTime = CWeightHintPos < CWeightHintPosTarget ?
                CurController.SerializedProps.HintEnableDampTime : CurController.SerializedProps.HintDisableDampTime;
            }

            CWeightPos = Mathf.SmoothDamp
                (CWeightPos, CWeightPosTarget, ref _cWeightPosVel, posDampTime);
            // SmoothDamp can overshoot its target, so each weight is clamped back into the 0 to 1
            // range the Animator takes.
            CWeightPos = Mathf.Clamp01(CWeightPos);

            CWeightRot = Mathf.SmoothDamp
                (CWeightRot, CWeightRotTarget, ref _cWeightRotVel, rotDampTime);
            CWeightRot = Mathf.Clamp01(CWeightRot);

            CWeightHintPos = Mathf.SmoothDamp(
                CWeightHintPos, CWeightHintPosTarget, ref _cWeightHintPosVel, hintDampTime);
            CWeightHintPos = Mathf.Clamp01(CWeightHintPos);

            // Targets are refreshed on every active frame, so a moving target is followed even
            // while the weights are still fading.
            CurController.GetTargetPosRot(out cTargPos, out cTargRot, out cTargHintPos);

            // Every channel has faded out, so the outgoing controller is notified and the base's
            // current controller is adopted with all weights at zero.
            if (CWeightPos < _ikEps && CWeightRot < _ikEps && CWeightHintPos < _ikEps) {

                if (CurController.OnIKDisableFinish != null) {
                    CurController.OnIKDisableFinish();
                }

                CurController = controller;
                switchDisabling = false;
                IKMan_Enabled = false;
                CWeightPos = 0;
                CWeightRot = 0;
                CWeightHintPos = 0;

                // A newly adopted controller that already wants weight re-enables the manager at
                // once, and it fades in from zero on the next frame.
                if (CurController.PosTargetWeight > _ikEps || CurController.RotTargetWeight > _ikEps || CurController.HintTargetWeight > _ikEps) {
                    IKMan_Enabled = true;
                }
            }
        }

        /// <summary>
        /// Runs in the Animator's IK pass and only replays what Update computed; layerIndex is not
        /// read, so every IK layer gets the same values.
        /// </summary>
        public void OnAnimatorIK(int layerIndex) {

            Animator.SetIKPosition(ikGoal, cTargPos);
            Animator.SetIKRotation(ikGoal, cTargRot);
            Animator.SetIKHintPosition(ikHint, cTargHintPos);
            Animator.SetIKPositionWeight(ikGoal, CWeightPos);
            Animator.SetIKRotationWeight(ikGoal, CWeightRot);
            Animator.SetIKHintPositionWeight(ikHint, CWeightHintPos);
        }

        protected override void OnAfterOverrideOrRelease() {

            // A different controller while weights may be live starts a fade-out; Update finishes
            // the swap once the weights reach zero.
            if (this.controller != CurController) {
                switchDisabling = true;

                //Immediately switch if IKMan is not enabled
                if (!IKMan_Enabled) {
                    // While the manager is idle all weights are zero, so swapping now cannot pop,
                    // and reading the targets gives OnAnimatorIK a current pose.
                    CurController = controller;
                    switchDisabling = false;
                    CurController.GetTargetPosRot(out cTargPos, out cTargRot, out cTargHintPos);
                }
            }
        }

        public override LimbIKController CreateController(string _message = "") {

            // Uses the first predefined props whose ID equals the message; with no match, or no
            // list, the controller gets defProps.
            return new LimbIKController(PredefinedLimbIKProps?.FirstOrDefault(x => x.ID == _message) ?? defProps);
        }
    }

}
