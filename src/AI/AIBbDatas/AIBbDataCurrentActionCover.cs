/*
 * Blackboard entry that holds one cover position, given at construction.
 */
using Assets.IntenseTPS.Scripts.AI.AIMemInfos;

namespace Assets.IntenseTPS.Scripts.AI.AIBbDatas
{
    public class AIBbDataCurrentActionCover : AIBbData
    {
        public AIMemInfoCoverPosition CoverInfo { get; private set; }

        public AIBbDataCurrentActionCover(AIMemInfoCoverPosition coverPos)
        {
            CoverInfo = coverPos;
        }
    }
}
