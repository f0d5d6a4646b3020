/*
 * Base for movement targets: a fixed world position plus the speed type and auto-break setting to
 * move with. It is valid while the spot is both free and reachable; both flags start true and are
 * set from outside.
 */
using Assets.IntenseTPS.Scripts.Controllers.Humanoid.Locomotion;
using UnityEngine;

namespace Assets.IntenseTPS.Scripts.AI.AIMemInfos
{
    /// <summary>
    /// A position in the environment where the agent might want to go, take cover or fire (with/without weapon)
    /// </summary>
    public abstract class AIMemInfoGoToPosition : AIMemInfo
    {
        public bool PositionFree { get; set; }
        public bool IsReachableValid { get; set; }
        public LocomSpeedType SpeedType { get; protected set; }
        public bool UseAutoBreak { get; protected set; }

        public virtual Vector3 Position { get { return _position; } }
        /// <summary>
        /// Protected property named like a field; the constructor parameter of the same name needs
        /// this. to reach it.
        /// </summary>
        protected Vector3 _position { get; private set; }
        
        public override bool IsValid { get { return PositionFree && IsReachableValid; } }

        public AIMemInfoGoToPosition(Vector3 _position, LocomSpeedType _speedType = LocomSpeedType.Walk, bool _useAutoBreak = false)
        {
            SpeedType = _speedType;
            UseAutoBreak = _useAutoBreak;
            this._position = _position;
            PositionFree = true;
            IsReachableValid = true;
        }

        public override string ToString()
        {
            return GetType().Name + string.Format("Pos: {0} | IsValid: {1}", Position, IsValid);
        }
    }
}
