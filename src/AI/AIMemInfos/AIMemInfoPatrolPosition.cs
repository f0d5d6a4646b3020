using Assets.IntenseTPS.Scripts.Controllers.Humanoid.Locomotion;
using UnityEngine;

namespace Assets.IntenseTPS.Scripts.AI.AIMemInfos
{
    /// <summary>
    /// A position that represents a part of a patrol route
    /// </summary>
    public class AIMemInfoPatrolPosition : AIMemInfoGoToPosition
    {
        public AIMemInfoPatrolPosition(Vector3 _position, LocomSpeedType _speedType = LocomSpeedType.Walk, bool _useAutoBreak = false) : base(_position, _speedType, _useAutoBreak)
        {
            SpeedType = LocomSpeedType.Walk;
            UseAutoBreak = false;
        }
    }
}
