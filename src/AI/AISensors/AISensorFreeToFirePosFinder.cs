/*
 * Finds open NavMesh positions around the currently selected enemy from which a sphere cast
 * reaches that enemy, as firing spots rather than cover. GenerateNAddToMemory samples random
 * points around the enemy taken from the blackboard and keeps those far enough from existing and
 * newly accepted points. CheckValidation then re-casts from each stored point and scores it by how
 * well its distance to this agent and to the enemy's last sensed position fits the preferred
 * ranges. Both methods depend on the blackboard's selected enemy and stop early when there is
 * none.
 */
using Assets.IntenseTPS.Scripts.AI.AIBbDatas;
using Assets.IntenseTPS.Scripts.AI.AIMemInfos;
using Assets.IntenseTPS.Scripts.AI.AISensors;
using Assets.IntenseTPS.Scripts.Controllers.Humanoid.Locomotion;
using UnityEngine;
using UnityEngine.AI;

namespace Assets.IntenseTPS.Scripts.AI.AISensors
{
    /// <summary>
    /// Generates free to fire points for enemys target. These position won't be covered positions but open areas that will make target distance rise a bit.
    /// </summary>
    public class AISensorFreeToFirePosFinder : AISensorPollingWithAutoMemInfoRemove<AIMemInfoFreeToFirePosition>
    {
        #region 
        /// <summary>
        /// Points closer than this to a stored or already accepted point are rejected, which
        /// spreads candidates out.
        /// </summary>
        [SerializeField] private float minDistanceBetweenPoints = 4f;
        /// <summary>
        /// Search radius used to snap a random point onto the NavMesh.
        /// </summary>
        [SerializeField] private float maxDistanceNavMeshCheck = 2f;
        /// <summary>
        /// Upper bound on samples per update, further limited by the free memory space.
        /// </summary>
        [SerializeField] private int tryGenerateSamplePerUpdate = 10;
        /// <summary>
        /// Random range, in units, for how far from the enemy a sample is placed.
        /// </summary>
        [SerializeField] private Vector2 randomDistanceInBetween = new Vector2(5, 15);

        [Space]

        [SerializeField] private Vector2 preferDistanceFromAgent = new Vector2(5, 30);
        /// <summary>
        /// Passed with preferDistanceFromAgent to GetPreferredPosConfidence to score distance from
        /// this agent.
        /// </summary>
        [SerializeField] private float moveDistDifFromSelfToZeroConfidence = 7;

        [SerializeField] private Vector2 preferDistanceFromEnemys = new Vector2(5, 30);
        /// <summary>
        /// Passed with preferDistanceFromEnemys to GetPreferredPosConfidence to score distance from
        /// the enemy.
        /// </summary>
        [SerializeField] private float distDifFromTargetToZeroConfidence = 7f;

        [Space]
        [SerializeField] float sphereCastYFromAgent = 1.4f;
        [SerializeField] float sphereCastRadius = 0.3f;
        [SerializeField] private float maxSphereCastDistance;
        /// <summary>
        /// The cast must report the enemy itself as its first hit in this mask; level geometry in
        /// the mask blocks the shot.
        /// </summary>
        [SerializeField] private LayerMask enemyMainNLevelMask;
        #endregion
        
        protected override bool GenerateNAddToMemory(int _spaceForNew, System.Collections.Generic.List<AIMemInfoFreeToFirePosition> _infosAvailableOnMemory)
        {
            AIBbDataSelectedMemInfo<AIMemInfoEnemy> SelectedBBEnemyMemInfo = ai.Blackboard.GetBBData<AIBbDataSelectedMemInfo<AIMemInfoEnemy>>();

            // Without a valid selected enemy no point can be checked, so every stored point is
            // marked as not hitting the enemy before leaving.
            if (SelectedBBEnemyMemInfo == null || SelectedBBEnemyMemInfo.SelectedMemInfo == null || !SelectedBBEnemyMemInfo.SelectedMemInfo.IsValid)
            {
                foreach (var memInfo in _infosAvailableOnMemory)
                    memInfo.CastHitsCurEnemy = false;
                return false;
            }

            // Generate possible seek positions points around the selected enemy.
            System.Collections.Generic.List<Vector3> newSeekPoints = new System.Collections.Generic.List<Vector3>();
            // Tries run up to the smaller of tryGenerateSamplePerUpdate and _spaceForNew; with 10
            // and 4 at most 4 samples are tried.
            for (int i = 0; i < tryGenerateSamplePerUpdate && i < _spaceForNew; i++)
            {
                Vector3 pos;
                // The enemy's forward vector is rotated by a random yaw and scaled by a random
                // distance in randomDistanceInBetween, then offset from the enemy position and
                // snapped to the NavMesh.
                if (AISensorWanderPointGenerator.GenerateRandomNavmeshSamplePositionAround(Quaternion.Euler(0, Random.Range(0, 360), 0) * (SelectedBBEnemyMemInfo.SelectedMemInfo.Transform.forward * Random.Range(randomDistanceInBetween.x, randomDistanceInBetween.y)) + SelectedBBEnemyMemInfo.SelectedMemInfo.Transform.position, maxDistanceNavMeshCheck, out pos))
                {
                    bool valid = true;
                    foreach (AIMemInfoFreeToFirePosition memInfoFreeToFirePos in _infosAvailableOnMemory)
                        if (Vector3.Distance(memInfoFreeToFirePos.Position, pos) < minDistanceBetweenPoints)
                        {
                            valid = false;
                            break;
                        }
                    foreach (Vector3 newSeekPoint in newSeekPoints)
                        if (Vector3.Distance(newSeekPoint, pos) < minDistanceBetweenPoints)
                            valid = false;

                    if (valid)
                        newSeekPoints.Add(pos);
                }
            }

            foreach (Vector3 ssp in newSeekPoints)
                ai.Memory.Add(new AIMemInfoFreeToFirePosition(ssp, LocomSpeedType.Run));

            // Reports success whenever memory had room, even if every sample was rejected.
            return _spaceForNew > 0;
        }
        protected override bool CheckValidation(System.Collections.Generic.List<AIMemInfoFreeToFirePosition> _infosAvailableOnMemory)
        {
            AIBbDataSelectedMemInfo<AIMemInfoEnemy> SelectedBBEnemyMemInfo = ai.Blackboard.GetBBData<AIBbDataSelectedMemInfo<AIMemInfoEnemy>>();
            AIMemInfoEnemy _currentEnemyInfo = SelectedBBEnemyMemInfo?.SelectedMemInfo;

            if (_currentEnemyInfo == null)
                return false;

            Vector3 lastSensedPosition = _currentEnemyInfo.LastSensedPosition; //Cache the enemy position because this can change anytime. For fast check. Can cause to remove good points but who cars
            Vector3 selfPos = ai.Transform.position;

            foreach (var pos in _infosAvailableOnMemory)
            {
                Vector3 topPos = pos.Position + Vector3.up * sphereCastYFromAgent;
                Vector3 dirCast = (-topPos + _currentEnemyInfo.GetCoverMainColliderCheckPosition()).normalized;
                // Casts from the raised point toward the enemy's cover check position; a hit on
                // another object, or no hit, means the line of fire is blocked.
                if (Physics.SphereCast(new Ray(topPos, dirCast), sphereCastRadius, out RaycastHit castHit, maxSphereCastDistance, enemyMainNLevelMask) &&
                    castHit.transform == _currentEnemyInfo.Transform)
                {
                    pos.CastHitsCurEnemy = true;
                    float distPrefFromAgent = AISensorCoverFinder.GetPreferredPosConfidence(selfPos, pos.Position, preferDistanceFromAgent, moveDistDifFromSelfToZeroConfidence);
                    float distPrefFromEnemy = AISensorCoverFinder.GetPreferredPosConfidence(pos.Position, lastSensedPosition, preferDistanceFromEnemys, distDifFromTargetToZeroConfidence);
                    // Confidence is the plain mean of the two distance scores, so a point that
                    // fits the agent range perfectly but the enemy range not at all scores half.
                    pos.PosConfidence = (distPrefFromAgent + distPrefFromEnemy) / 2f;
                }
                else
                    pos.CastHitsCurEnemy = false;
            }

            return true;
        }
    }
}
