/*
 * Describes a cover spot the agent can move to. It extends the go-to-position memory entry with
 * the cover's surface normal, blind-aim type, crouch flag, and per-target flags and scores that
 * other code assigns. The entry counts as valid only while the base entry is valid, both target
 * checks hold, both confidences are above zero and the damage taken there stays under 20.
 */
using Assets.IntenseTPS.Scripts.Controllers.Humanoid.Gear.Weapon.RangedWeapons;
using Assets.IntenseTPS.Scripts.Controllers.Humanoid.Locomotion;
using UnityEngine;

namespace Assets.IntenseTPS.Scripts.AI.AIMemInfos
{
    public class AIMemInfoCoverPosition : AIMemInfoGoToPosition
    {
        public Vector3 Normal { get; private set; }
        public AimType BlindAimType { get; private set; }

        public float DamageTakenInCover { get; set; }
        public bool IsCrouch { get; private set; }

        public bool IsValidAngleForCurTarget { get; set; }  
        public bool IsValidPosToFireCurTarget { get; set; }

        public float CoverPosConfidence { get; set; }
        public float CoverAngleCTargetConfidence { get; set; }

        public override float Confidence => CoverPosConfidence;

        /// <summary>
        /// Damage of exactly 20 already invalidates the cover.
        /// </summary>
        public override bool IsValid => base.IsValid && IsValidAngleForCurTarget
            && IsValidPosToFireCurTarget && CoverPosConfidence > 0f && CoverAngleCTargetConfidence > 0f &&  DamageTakenInCover < 20f;

        public AIMemInfoCoverPosition(Vector3 _position, Vector3 _normal, AimType blindAimType, bool _isCrouch)
            : base(_position, LocomSpeedType.Walk, false)
        {
            // Both confidences start at zero, so IsValid stays false until other code gives them
            // positive values.
            IsValidAngleForCurTarget = true;
            IsValidPosToFireCurTarget = true;

            BlindAimType = blindAimType;
            IsCrouch = _isCrouch;
            this.Normal = _normal;

            // Replaces the Walk speed passed to the base constructor, so agents run to cover.
            SpeedType = LocomSpeedType.Run;
            UseAutoBreak = true;
        }

        public override string ToString()
        {
            return base.ToString() + $" BlindAimType: {BlindAimType} IsValidAngleForCurTarget: {IsValidAngleForCurTarget}" +
                $" CurTargetAngleConfidence: {CoverAngleCTargetConfidence} IsValidPosToFireCurTarget: {IsValidPosToFireCurTarget} DamageTaken: {DamageTakenInCover}";
        }
    }
}
