/*
 * Memory entry for one enemy bullet: where it left the gun, its direction and an angle. Confidence
 * mirrors AngleConfidence, which is set after construction.
 */
using UnityEngine;

namespace Assets.IntenseTPS.Scripts.AI.AIMemInfos
{
    /// <summary>
    /// A handy bullet mem info used by the AISensorBulletManager
    /// </summary>
    public class AIMemInfoEnemyBullet : AIMemInfo
    {
        public override float Confidence
        {
            get
            {
                return AngleConfidence;
            }
        }

        /// <summary>
        /// Defaults to 0, so a new bullet reports zero confidence until this is assigned.
        /// </summary>
        public float AngleConfidence { get; set; }
        public Vector3 ExitPoint { get; private set; }
        public Vector3 Direction { get; private set; }

        public float Angle { get; private set; }

        public AIMemInfoEnemyBullet(Vector3 exitPoint, Vector3 direction, float angle)
        {
            ExitPoint = exitPoint;
            Direction = direction;
            Angle = angle;
        }
    }
}
