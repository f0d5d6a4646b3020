/*
 * Blackboard entry for a cover command; the enter-cover action passes a cover position, while the
 * exit-cover action posts it with null cover info.
 */
using Assets.IntenseTPS.Scripts.AI.AIMemInfos;

namespace Assets.IntenseTPS.Scripts.AI.AIBbDatas
{
    public class AIBbDataCoverAction : AIBbData
    {
        public CoverActionType ActionType { get; private set; }
        public AIMemInfoCoverPosition CoverInfo { get; private set; }
        public AIBbDataCoverAction(AIMemInfoCoverPosition _coverInfo, CoverActionType _coverActionType)
        {
            ActionType = _coverActionType;
            CoverInfo = _coverInfo;
        }
    }
}
