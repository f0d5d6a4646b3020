/*
 * Message carrying the memory entry of an enemy that has just been found.
 */
using Assets.IntenseTPS.Scripts.AI.AIMemInfos;

namespace Assets.IntenseTPS.Scripts.AI.AIMessages
{
	public class AIMessageEnemyFound : AIMessageBase<AIMessageEnemyFound>
	{
		public AIMemInfoEnemy MemInfo { get; private set; }

        public AIMessageEnemyFound(AIMemInfoEnemy _memInfo)
        {
            MemInfo = _memInfo;
		}
    }
}
