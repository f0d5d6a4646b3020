using Assets.IntenseTPS.Scripts.Controllers.Humanoid.Locomotion;
using UnityEngine;

namespace Assets.IntenseTPS.Scripts.AI.AIMemInfos
{
    /// <summary>
    /// A position in the environment where the agent might take place in to fire to see current seen enemy's position.
    /// </summary>
    public class AIMemInfoFreeToFirePosition : AIMemInfoGoToPosition
    {
        public float PosConfidence;
        public bool CastHitsCurEnemy { get; set; }

        public override float Confidence
        {
            get
            {
                return PosConfidence;
            }
        }
        public override bool IsValid
        {
            get
            {
                return base.IsValid && CastHitsCurEnemy && Confidence > 0.5f;
            }
        }

        public AIMemInfoFreeToFirePosition(Vector3 _position, LocomSpeedType _speedType = LocomSpeedType.Run, bool _useAutoBreak = true) : base(_position,_speedType, _useAutoBreak)
        {

        }

        public override string ToString()
        {
            return base.ToString() + " Confidence : " + Confidence;
        }
    }
}
