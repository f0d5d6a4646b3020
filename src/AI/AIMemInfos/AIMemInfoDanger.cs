/*
 * Marks a dangerous spot for agents by type and by a level clamped to 0..1. Confidence reports
 * that level, and validity requires a type other than None.
 */
using UnityEngine;

namespace Assets.IntenseTPS.Scripts.AI.AIMemInfos
{
    /// <summary>
    /// A small object that represents a dangerous position for agents
    /// </summary>
    public class AIMemInfoDanger : AIMemInfo
    {
        private float dangerLevel;
        public float DangerLevel
        {
            get
            {
                return dangerLevel;
            }
            set
            {
                // Only a rise refreshes UpdateTime, so a falling danger keeps its older time
                // stamp. The comparison uses the unclamped value, so setting 5 when the level is
                // already 1 still refreshes it.
                if(value > dangerLevel)
                    UpdateTime = Time.time;

                dangerLevel = Mathf.Clamp01(value);
            }
        }

        public AIDangerType DangerType { get; private set; }
        public virtual float MaxLevel { get { return 1; } }

        public override bool IsValid { get { return (DangerType != AIDangerType.None); } }
        public override float Confidence
        {
            get
            {
                return DangerLevel;
            }
        }

        public AIMemInfoDanger(AIDangerType _dangerType)
        {
            DangerType = _dangerType;
        }

        public override string ToString()
        {
            return string.Format("DangerType: {0} | Confidence: {1}", DangerType, Confidence);
        }
    }
}
