using Assets.IntenseTPS.Scripts.AI.AIMemInfos;
using Assets.IntenseTPS.Scripts.AI.AIMessages;
using System.Linq;
using UnityEngine;

namespace Assets.IntenseTPS.Scripts.AI.ShooterAI
{
    /// <summary>
    /// What a shooter does with its friends' messages. A found enemy is copied into memory (or
    /// refreshes the one remembered), a dead enemy is marked dead, and a suspicion near one that
    /// this agent is free to check itself is left to this agent.
    /// </summary>
    public class AIMessageHandlerShooter : IAIMessageHandler<AIMessageEnemyFound>, IAIMessageHandler<AIMessageEnemyDead>, IAIMessageHandler<AIMessageHaveSuspicion>
    {
        private const float sameSuspicionDistance = 3f;

        private AIBrain ai;

        public void Init(AIBrain brain)
        {
            ai = brain;
        }

        public void ProcessMessage(AIMessageEnemyFound message)
        {
            AIMemInfoEnemy info = ai.Memory.Items.OfType<AIMemInfoEnemy>().FirstOrDefault(x => x.AgentHealth == message.MemInfo.AgentHealth);

            if (info == null)
                ai.Memory.Add(new AIMemInfoEnemy(message.MemInfo));
            else if (!info.IsPossibleTarget)
                info.Update(message.MemInfo);
        }

        public void ProcessMessage(AIMessageEnemyDead message)
        {
            AIMemInfoEnemy info = ai.Memory.Items.OfType<AIMemInfoEnemy>().FirstOrDefault(x => x.AgentHealth == message.MemInfo.AgentHealth);

            if (info != null)
                info.SetAsSeenAsDead();
        }

        public void ProcessMessage(AIMessageHaveSuspicion message)
        {
            if (ai.WorldState.CompareKey(AIWorldKeys.haveTarget, true))
                return;

            AIMemInfoSuspicion own = ai.Memory.Items.OfType<AIMemInfoSuspicion>()
                .FirstOrDefault(x => x.IsValid && Vector3.Distance(x.Position, message.MemInfo.Position) < sameSuspicionDistance);

            if (own != null)
                message.MemInfo.IsBeingCheckedByFriend = true;
        }
    }
}
