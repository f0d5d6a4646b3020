/*
 * Move request to a fixed point: the position passed at construction is stored and returned
 * unchanged as MoveToPosition, and the other arguments go to the base.
 */
using Assets.IntenseTPS.Scripts.AI.AIMemInfos;
using Assets.IntenseTPS.Scripts.Controllers.Humanoid.Locomotion;
using UnityEngine;

namespace Assets.IntenseTPS.Scripts.AI.AIBbDatas
{
    public class AIBBDGoToPosition : AIBBDGoTo
    {
        public Vector3 Position { get; private set; }

        public override Vector3 MoveToPosition => Position;

        public AIBBDGoToPosition(AIMemInfoGoToPosition _goToPosInfo, LocomSpeedType _tryMoveSpeedType, Vector3 _position, bool _useAutoBreak = true) : base(_goToPosInfo, _tryMoveSpeedType, _useAutoBreak)
        {
            Position = _position;
        }
    }
}
