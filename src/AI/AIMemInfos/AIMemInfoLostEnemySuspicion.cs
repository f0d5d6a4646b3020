/*
 * Suspicion that follows a lost enemy's last sensed position and matches a sensed enemy when both
 * refer to the same transform.
 */
using Assets.IntenseTPS.Scripts.AI.AISensors;
using UnityEngine;

namespace Assets.IntenseTPS.Scripts.AI.AIMemInfos
{
    /// <summary>
    /// A suspicion that represents a lost enemy agent potential position 
    /// </summary>
    public class AIMemInfoLostEnemySuspicion : AIMemInfoSuspicion
    {
        public AIMemInfoEnemy MatchingEnemyInfo
        {
            get;
            set;
        }

        public override Vector3 Position
        {
            get
            {
                // Without a matching enemy the position falls back to the world origin.
                if(MatchingEnemyInfo == null)
                    return Vector3.zero;

                return MatchingEnemyInfo.LastSensedPosition;
            }
        }

        public AIMemInfoLostEnemySuspicion(AIMemInfoEnemy matchingEnemyInfo)
        {
            MatchingEnemyInfo = matchingEnemyInfo;
        }

        public override string ToString()
        {
            return string.Format("Lost Enemy Suspicion / Transform:{0}", (MatchingEnemyInfo != null && MatchingEnemyInfo.Transform != null ? MatchingEnemyInfo.Transform.name : "??"));
        }

        public override bool MatchingWithEnemy(AIMemInfoEnemy _enemyInfo, AISensorEnemyManager _manager)
        {
            // An enemy whose transform is missing or destroyed matches any lost-enemy suspicion.
            if (!_enemyInfo.Transform)
                return true;

            // Compares transforms, so a different info object for the same enemy still matches;
            // MatchingEnemyInfo must be non-null here.
            return _enemyInfo.Transform == MatchingEnemyInfo.Transform;
        }
    }
}
