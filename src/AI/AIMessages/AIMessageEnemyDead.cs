/*
 * Message carrying the memory entry of an enemy reported dead to its handlers.
 */
using Assets.IntenseTPS.Scripts.AI.AIMemInfos;

namespace Assets.IntenseTPS.Scripts.AI.AIMessages
{
	public class AIMessageEnemyDead : AIMessageBase<AIMessageEnemyDead>
	{
		public AIMemInfoEnemy MemInfo { get; private set; }

        public AIMessageEnemyDead(AIMemInfoEnemy _memInfo)
        {
            MemInfo = _memInfo;

		}
    }
}
