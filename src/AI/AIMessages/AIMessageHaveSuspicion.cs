/*
 * Message reporting a suspicion: carries the suspicion memory entry together with an AIMemory
 * passed alongside it.
 */
using Assets.IntenseTPS.Scripts.AI.AIMemInfos;

namespace Assets.IntenseTPS.Scripts.AI.AIMessages
{
    public class AIMessageHaveSuspicion : AIMessageBase<AIMessageHaveSuspicion>
    {
        public AIMemInfoSuspicion MemInfo { get; private set; }
        public AIMemory Mem { get; private set; }

        public AIMessageHaveSuspicion(AIMemInfoSuspicion _memInfo, AIMemory mem)
        {
            MemInfo = _memInfo;
            this.Mem = mem;
        }
    }
}
