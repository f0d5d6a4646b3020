/*
 * Movement target for throwing: the spot to go to, the target to throw at and an estimated throw
 * origin, with the throw distance worked out once from the last two. Validity also needs
 * CanThrowFrom and a path of at least two points.
 */
using System.Collections.Generic;
using Assets.IntenseTPS.Scripts.Controllers.Humanoid.Locomotion;
using UnityEngine;

namespace Assets.IntenseTPS.Scripts.AI.AIMemInfos
{
    public class AIMemInfoSlingThrowableThrowPosition : AIMemInfoGoToPosition
    {
        public Vector3 ThrowToPosition { get; private set; }
        public Vector3 EstimatedThrowFromPosition { get; private set; }
        public List<Vector3> Path { get; set; }
        public bool CanThrowFrom { get; set; }

        public AIMemInfoSlingThrowableThrowPosition(Vector3 _position, Vector3 _throwToPosition, Vector3 _estimatedThrowFromPosition, LocomSpeedType _speedType = LocomSpeedType.Run, bool _useAutoBreak = true) : base(_position,_speedType,_useAutoBreak)
        {
            ThrowToPosition = _throwToPosition;
            EstimatedThrowFromPosition = _estimatedThrowFromPosition;
            // Fixed at construction, e.g. target (0,0,10) and origin (0,0,4) give 6.
            ThrowDistance = Vector3.Distance(ThrowToPosition, EstimatedThrowFromPosition);
        }
        
        public override bool IsValid
        {
            get
            {
                return base.IsValid && CanThrowFrom && Path != null && Path.Count > 1;
            }
        }

        public float ThrowDistance { get; private set; }
    }
}
