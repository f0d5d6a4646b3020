/*
 * Turns a received hit into a suspicion located at the hit's ExitPos. It decides whether a sensed
 * enemy accounts for that hit, either by being near that position or by standing along the shot's
 * line as seen from the agent.
 */
using UnityEngine;
using Assets.IntenseTPS.Scripts.AI.AISensors;

namespace Assets.IntenseTPS.Scripts.AI.AIMemInfos
{
    /// <summary>
    /// A suspicion that indicates the damage received (more likely from bullet)
    /// </summary>
    public class AIMemInfoDamageSuspicion : AIMemInfoSuspicion
    {
        public AIMemInfoDamageReceived DamageMatching { get; private set; }

        public override Vector3 Position
        {
            get
            {
                // Requires DamageMatching to be non-null.
                return DamageMatching.ExitPos;
            }
        }

        public AIMemInfoDamageSuspicion(AIMemInfoDamageReceived _damageInfo)
        {
            DamageMatching = _damageInfo;
        }

        public override bool MatchingWithEnemy(AIMemInfoEnemy _enemyInfo, AISensorEnemyManager _manager)
        {
            if (Vector3.Distance(_enemyInfo.LastVisualPosition, Position) < _manager.MixBulletDamageWithSuspicionAtDistance)
                return true;

            // The direction from enemy to agent is compared with the hit's Direction; an enemy
            // lying straight back along the shot gives about 0 degrees and matches.
            return Vector3.Angle((-_enemyInfo.LastVisualPosition + _manager.AgentTransform.position).normalized, DamageMatching.Direction) < _manager.MixBulletDamageWithSuspicionAtAngle;
        }
    }

}
