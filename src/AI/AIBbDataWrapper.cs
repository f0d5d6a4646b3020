/*
 * Pairs one blackboard entry with its survive time, which the blackboard checks on replans and
 * after each update to decide when to drop the entry. ToString returns the wrapped data's text.
 */
using UnityEngine;

namespace Assets.IntenseTPS.Scripts.AI
{
    public class AIBbDataWrapper
    {
        public AIBbData Data { get; private set; }
        public BlackboardDataSurviveTime SurviveTime { get; private set; }
        public AIBbDataWrapper(AIBbData _data, BlackboardDataSurviveTime _surviveTime)
        {
            Data = _data;
            SurviveTime = _surviveTime;
        }

        public override string ToString()
        {
            return Data.ToString();
        }
    }
}
