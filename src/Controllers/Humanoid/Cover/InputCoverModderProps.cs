/*
 * Holds settings for cover behaviour that can be tuned in the inspector, in two serializable
 * classes: timing and angle values for cover input, and the locomotion id, capsule and
 * animation-layer settings used while in cover. Each value is a private serialized field with a
 * read-only property, so Unity can edit and save it but other code can only read it.
 */
using UnityEngine;



namespace Assets.IntenseTPS.Scripts.Controllers.Humanoid.Cover {



    [System.Serializable]
    public class InputCoverModderProps {

        /// <summary>
        /// The Range attribute only limits the inspector slider to 0 to 1; values set from code are
        /// not clamped by it.
        /// </summary>
        [SerializeField, Range(0f,1f)]
        float nearCoverCheckInterval = .1f;
        public float NearCoverCheckInterval => nearCoverCheckInterval;

        [SerializeField]
        float nextCoverCheckDist = .2f;
        public float NextCoverCheckDist => nextCoverCheckDist;
        [SerializeField]
        Vector2 startOverriddenTurnAtAngle = new Vector2(-25, 15);
        public Vector2 StartOverriddenTurnAtAngle => startOverriddenTurnAtAngle;
        [SerializeField]
        Vector2 exitOverriddenTurnToTolerance = new Vector2(-20, 20);
        public Vector2 ExitOverriddenTurnToTolerance => exitOverriddenTurnToTolerance;
        [SerializeField]
        float overridenRightTurnToPlusAngle = 25;
        public float OverridenRightTurnToPlusAngle => overridenRightTurnToPlusAngle;
        [SerializeField]
        float overridenLeftTurnToPlusAngle = 25;
        public float OverridenLeftTurnToPlusAngle => overridenLeftTurnToPlusAngle;
        [SerializeField]
        Vector2 crouchBlindAimUpAngles = new Vector2(-30,30);
        public Vector2 CrouchBlindAimUpAngles => crouchBlindAimUpAngles;
        [SerializeField]
        Vector2 crouchBlindAimUpExitTolerance = new Vector2(-15,15);
        public Vector2 CrouchBlindAimUpExitTolerance => crouchBlindAimUpExitTolerance;
    }
    [System.Serializable]
    public class CoverProps {



        /// <summary>
        /// SpaceAttribute only adds a gap above this field in the inspector; the value is read
        /// through LocomPropsIDOnCover, whose name differs from the field's.
        /// </summary>
        [SpaceAttribute, SerializeField]
        string locomPropsIDCover = "Rifle";
        public string LocomPropsIDOnCover => locomPropsIDCover;
        [SerializeField]
        CapsuleColliderProps capsulePropsOnCover;
        public CapsuleColliderProps CapsulePropsOnCover => capsulePropsOnCover;
        [SerializeField]
        AnimLayerProps coverAnimLayerProps;
        public AnimLayerProps CoverAnimLayerProps => coverAnimLayerProps;
    }

}
