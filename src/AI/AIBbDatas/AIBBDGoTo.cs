/*
 * Abstract blackboard entry for a move request. It carries the go-to memory info, the speed type
 * to try and the UseAutoBreak flag, which defaults to true, while each subclass supplies the
 * target through MoveToPosition.
 */
using Assets.IntenseTPS.Scripts.AI.AIMemInfos;
using Assets.IntenseTPS.Scripts.Controllers.Humanoid.Locomotion;
using UnityEngine;

namespace Assets.IntenseTPS.Scripts.AI.AIBbDatas
{
    public abstract class AIBBDGoTo : AIBbData
    {
        public AIMemInfoGoToPosition GoToPosInfo { get; private set; }

        public LocomSpeedType TryMoveSpeedType { get; private set; }

        public abstract Vector3 MoveToPosition { get; }

        public bool UseAutoBreak { get; private set; }

        public AIBBDGoTo(AIMemInfoGoToPosition _goToPosInfo, LocomSpeedType _tryMoveSpeedType, bool _useAutoBreak = true)
        {
            TryMoveSpeedType = _tryMoveSpeedType;
            UseAutoBreak = _useAutoBreak;
            GoToPosInfo = _goToPosInfo;
        }
    }
}
