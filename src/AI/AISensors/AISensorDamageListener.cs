/*
 * Records each hit the agent takes as a damage memory and, while the agent is in cover, adds the
 * damage to that cover's running total.
 */
using Assets.IntenseTPS.Scripts.AI.AIBbDatas;
using Assets.IntenseTPS.Scripts.AI.AIMemInfos;
using Assets.IntenseTPS.Scripts.Common;
using UnityEngine;

namespace Assets.IntenseTPS.Scripts.AI.AISensors {
    public class AISensorDamageListener : AISensorTrigger {
        public override void OnAIStart(AIBrain _ai) {
            base.OnAIStart(_ai);

            AgentHealth agentHealth = _ai.Transform.GetComponent<AgentHealth>();
            // Without an AgentHealth on the agent, no damage is ever recorded.
            if(agentHealth) {
                agentHealth.OnDamageDealed += OnDamageReceive;
            }

            ai = _ai;
        }


        void OnDamageReceive(Vector3 exitPos, Transform _receivedBone, float _damage, DamageDealType _damageType, Vector3 _direction, Vector3 _hitPoint, float _force, bool _isDeadAfter) {
            ai.Memory.Add(new AIMemInfoDamageReceived(exitPos, _receivedBone, _damage, _damageType, _direction, _hitPoint, _force, _isDeadAfter));

            // Damage is added to a cover only while the isInCover key is true and the blackboard
            // holds the current cover action with its cover info.
            if(ai.WorldState.CompareKey(AIWorldKeys.isInCover, true)) {
                AIBbDataCurrentActionCover currentActionCoverBBdata = ai.Blackboard.GetBBData<AIBbDataCurrentActionCover>();
                if(currentActionCoverBBdata != null && currentActionCoverBBdata.CoverInfo != null) {
                    currentActionCoverBBdata.CoverInfo.DamageTakenInCover += _damage;
                }
            }
        }
    }
}
