/*
 * Finds cover spots around the agent, stores them in AI memory and picks the best one against the
 * currently selected enemy. Each generation pass samples random NavMesh points around the agent,
 * drops those too close to stored covers and probes a limited number for crouch cover, which is
 * pushed off the wall and snapped to the NavMesh before being stored. Each validation pass scores
 * every stored cover by wall angle, line of fire, and distance from agent and from enemy. It then
 * writes the haveCover world key and, when enough covers qualify, places the best one on the
 * blackboard. OnAIStart must run first because generation reads the cached agent transform.
 */
using Assets.IntenseTPS.Scripts.AI.AIBbDatas;
using Assets.IntenseTPS.Scripts.AI.AIMemInfos;
using Assets.IntenseTPS.Scripts.Controllers.Humanoid.Cover;
using Assets.IntenseTPS.Scripts.Controllers.Humanoid.Gear.Weapon.RangedWeapons;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.AI;

namespace Assets.IntenseTPS.Scripts.AI.AISensors {
    public class AISensorCoverFinder : AISensorPollingWithAutoMemInfoRemove<AIMemInfoCoverPosition> {
        [SerializeField]
        CoverCheckProps coverCheckProps;

        [SerializeField]
        int minCoverToHaveCoverToChoose = 2;

        [SerializeField]
        float minDistanceBetweenCoverPoints = 0.7f;

        [SerializeField]
        float maxDistanceNavMeshCheck = 2f;

        [SerializeField]
        int tryGenerateSamplePerUpdate = 10;

        [SerializeField]
        int tryCheckForCoverPerUpdate = 5;

        [SerializeField]
        Vector2 randomDistanceInBetween = new Vector2(5f, 15f);

        [Space]
        [SerializeField]
        Vector2 preferDistanceFromAgent = new Vector2(5f, 7f);

        [SerializeField]
        Vector2 preferDistanceFromEnemys = new Vector2(5f, 30f);

        [SerializeField]
        float minDistFromEnemy = 2f;

        [SerializeField]
        float crouchCoverValidHAngleGap = 40f;

        [SerializeField]
        float coverNMSampleMaxDistOnFound = 0.5f;

        [SerializeField]
        float coverNMSampleMaxNormalAngleOnFound = 10f;

        [SerializeField]
        float distanceFromWallOnFound = 0.3f;

        [Space]
        [SerializeField]
        float sphereCastRadius;

        [SerializeField]
        float sideDistanceEdgeCheck;

        [SerializeField]
        LayerMask castMask;


        Transform agentTransform;


        public override void OnAIStart(AIBrain ai) {
            base.OnAIStart(ai);
            agentTransform = ai.Transform;
        }

        protected override bool GenerateNAddToMemory(int _spaceForNew, List<AIMemInfoCoverPosition> _infoListOnMemory) {
            List<Vector3> newPossibleCoverPoints = new List<Vector3>();
            // The loop stops at whichever limit is smaller, so zero free space produces no
            // samples.
            for(int i = 0; i < tryGenerateSamplePerUpdate && i < _spaceForNew;  i++ ) {
                // Rotates the agent's forward by a random whole-degree yaw from 0 to 359, scales
                // it to a random distance, then snaps that point to the NavMesh.
                if(AISensorWanderPointGenerator.GenerateRandomNavmeshSamplePositionAround(Quaternion.Euler(0f, Random.Range(0, 360), 0f) * (agentTransform.forward * Random.Range(randomDistanceInBetween.x, randomDistanceInBetween.y)) + agentTransform.position, maxDistanceNavMeshCheck, out Vector3 sampledPos, NavMesh.AllAreas)) {
                    bool isContaining = false;

                    foreach(AIMemInfoCoverPosition info in _infoListOnMemory) {
                        // Only covers already in memory are compared, so points added later in
                        // this same update are not checked against each other.
                        if(Vector3.Distance(info.Position, sampledPos) < minDistanceBetweenCoverPoints) {
                            isContaining = true;
                            break;
                        }
                    }

                    if(!isContaining) {
                        newPossibleCoverPoints.Add(sampledPos);
                    }
                }
            }

            for(int i = 0; i < tryCheckForCoverPerUpdate && i < newPossibleCoverPoints.Count; i++) {
                CheckForCover(newPossibleCoverPoints[i], ai.Transform, ai.Memory);
            }

            // Reports success when any candidate was gathered, even if no cover was actually found
            // for it.
            return newPossibleCoverPoints.Count > 0;
        }

        protected override bool CheckValidation(List<AIMemInfoCoverPosition> _infosAvailableOnMemory) {
            // Clears the previous choice first, so no stale cover stays selected when this pass
            // rejects everything.
            ai.Blackboard.RemoveAllItemsOfType<AIBbDataSelectedMemInfo<AIMemInfoCoverPosition>>();
            AIBbDataSelectedMemInfo<AIMemInfoEnemy> targetMemInfoHolder = ai.Blackboard.GetBBData<AIBbDataSelectedMemInfo<AIMemInfoEnemy>>();
            AIMemInfoEnemy targetMemInfo = targetMemInfoHolder != null ? targetMemInfoHolder.SelectedMemInfo : null;

            if(targetMemInfo != null) {

                Vector3 enemyPos = targetMemInfo.LastSensedPosition;
                Vector3 agentPos = ai.Transform.position;

                float bestConfidence = Mathf.NegativeInfinity;
                AIMemInfoCoverPosition bestCoverPos = null;
                int creatableCoversCount = 0;

                // Scans every cover in memory, not only the list passed in.
                foreach(AIMemInfoCoverPosition posInfo in ai.Memory.Items.OfType<AIMemInfoCoverPosition>()) {
                    if(CheckSetEnemyValidityOfCoverPos(posInfo, targetMemInfo)) {
                        // The upper bound of each preferred range also serves as the falloff
                        // distance, so an agent range of (5, 7) gives a confidence of zero once a
                        // cover is more than 7 m outside it.
                        float confidenceFromAgent = GetPreferredPosConfidence(agentPos, posInfo.Position, preferDistanceFromAgent, preferDistanceFromAgent.y);
                        float confidenceFromEnemy = GetPreferredPosConfidence(posInfo.Position, enemyPos, preferDistanceFromEnemys, preferDistanceFromEnemys.y);

                        if(confidenceFromAgent < 0.1f || confidenceFromEnemy < 0.1f || Vector3.Distance(enemyPos, posInfo.Position) < minDistFromEnemy) {
                            posInfo.IsValidPosToFireCurTarget = false;
                            continue;
                        }

                        // Example: agent confidence 1 and enemy confidence 0.5 give (1 + 1 − 0.5)
                        // / 2 = 0.75.
                        posInfo.CoverPosConfidence = (confidenceFromAgent + 1f - confidenceFromEnemy) / 2f;
                        creatableCoversCount++;

                        if(posInfo.CoverPosConfidence > bestConfidence) {
                            bestCoverPos = posInfo;
                            bestConfidence = posInfo.CoverPosConfidence;
                        }
                    }
                }

                // The best cover is published only when enough covers qualify; otherwise haveCover
                // is false even though candidates exist.
                if(bestCoverPos != null && creatableCoversCount > minCoverToHaveCoverToChoose) {
                    ai.WorldState.SetKey(AIWorldKeys.haveCover, true);
                    ai.Blackboard.Add(new AIBbDataSelectedMemInfo<AIMemInfoCoverPosition>(bestCoverPos), BlackboardDataSurviveTime.UntilRemove);
                } else {
                    ai.WorldState.SetKey(AIWorldKeys.haveCover, false);
                }

                return true;
            }

            ai.WorldState.SetKey(AIWorldKeys.haveCover, false);
            return false;
        }

        private bool CheckSetEnemyValidityOfCoverPos(AIMemInfoCoverPosition coverInfo, AIMemInfoEnemy enemyInfo) {
            // Comparing a Unity object with false catches both an unset and a destroyed transform.
            if(coverInfo == null || enemyInfo == null || agentTransform == false)
                return false;

            // The enemy position is flattened to the cover's height, so the direction points from
            // the enemy toward the cover in the horizontal plane.
            Vector3 fromCoverDirectionToEnemy = (coverInfo.Position - new Vector3(enemyInfo.LastSensedPosition.x, coverInfo.Position.y, enemyInfo.LastSensedPosition.z)).normalized;
            float sign = Vector3.Cross(coverInfo.Normal, fromCoverDirectionToEnemy).y >= 0f ? 1 : -1;

            float angle = Vector3.Angle(coverInfo.Normal, fromCoverDirectionToEnemy) * sign;

            if(angle > -crouchCoverValidHAngleGap && angle < crouchCoverValidHAngleGap) {
                coverInfo.IsValidAngleForCurTarget = true;
                // Confidence falls linearly from 1 on the normal to 0 at the gap edge; with a 40°
                // gap, a 10° angle gives 1 − 10/40 = 0.75.
                coverInfo.CoverAngleCTargetConfidence = 1f - Mathf.InverseLerp(0f, crouchCoverValidHAngleGap, Mathf.Abs(angle));
            } else {
                coverInfo.IsValidAngleForCurTarget = false;
                coverInfo.CoverAngleCTargetConfidence = 0f;
            }

            // The fire flag is recalculated only while the enemy is visible; otherwise it keeps
            // its earlier value.
            if(enemyInfo.CurrentVisibility > 0f) {
                Vector3 outCoverPos = coverInfo.Position + Vector3.up * coverCheckProps.CharacterHeight;
                Vector3 enemyMainColliderpos = enemyInfo.GetCoverMainColliderCheckPosition();

                // Casts from head height at the cover toward the enemy; hitting any collider other
                // than the enemy's main one means the shot is blocked, while no hit or a hit on
                // the enemy allows firing.
                if(Physics.SphereCast(outCoverPos, sphereCastRadius, (-outCoverPos + enemyMainColliderpos).normalized, out RaycastHit hit, Vector3.Distance(outCoverPos, enemyMainColliderpos), castMask)
                    && hit.collider != enemyInfo.MainCollider) {
                    coverInfo.IsValidPosToFireCurTarget = false;
                } else {
                    coverInfo.IsValidPosToFireCurTarget = true;
                }
            }

            return true;
        }

        /// <summary>
        /// Returns 1 inside the inclusive range and falls off linearly with the distance to the
        /// nearer bound. Example: range (5, 7) with falloff 7: 10 m is 3 m out, giving 1 − 3/7 ≈
        /// 0.57, and 15 m is 8 m out, giving 0. A zero falloff is replaced by 0.001 in the division
        /// to avoid dividing by zero.
        /// </summary>
        public static float GetPreferredPosConfidence(Vector3 pointStart, Vector3 pointTo, Vector2 preferredDistanceBetween, float maxDistDifToSetZeroPosConfidence) {
            float dist = Vector3.Distance(pointStart, pointTo);
            float confidence = 1f;
            if(dist > preferredDistanceBetween.y || dist < preferredDistanceBetween.x) {
                float difOfDistFromRange = 0f;

                if(Mathf.Abs(preferredDistanceBetween.x - dist) < Mathf.Abs(preferredDistanceBetween.y - dist)) {
                    difOfDistFromRange = Mathf.Abs(preferredDistanceBetween.x - dist);
                } else {
                    difOfDistFromRange = Mathf.Abs(preferredDistanceBetween.y - dist);
                }

                if(difOfDistFromRange > maxDistDifToSetZeroPosConfidence) {
                    confidence = 0f;
                } else {
                    confidence = 1f - difOfDistFromRange / (maxDistDifToSetZeroPosConfidence == 0f ? 0.001f : maxDistDifToSetZeroPosConfidence);
                }
            }

            return confidence;
        }

        private bool CheckForCover(Vector3 position, Transform transform, AIMemory _memory = null) {
            Vector3 coverPosition;
            Vector3 coverNormal;

            if(CoverManager.CheckCoverAroundPos(coverCheckProps, position, Vector3.forward, out coverPosition, out coverNormal, true)) {
                float coverCrouchRate = CoverManager.GetCrouch(coverCheckProps, coverPosition, coverNormal);

                // Only spots with a crouch rate of exactly zero are stored, always as crouch
                // covers with blind aim upward.
                if(coverCrouchRate == 0) {
                    AddCoverToMemory(coverPosition, coverNormal, AimType.BLINDUP, true, _memory);
                    // True here means the spot was passed on; AddCoverToMemory can still reject
                    // it.
                    return true;
                }
            }

            return false;
        }

        private void AddCoverToMemory(Vector3 _coverPosition, Vector3 _coverNormal, AimType _blindAimType, bool _isCrouch, AIMemory memory) {
            // Keeps the original wall point for the direction check after snapping.
            Vector3 calculatedNewPos = _coverPosition;
            _coverPosition += _coverNormal * distanceFromWallOnFound;

            if(NavMesh.SamplePosition(_coverPosition, out NavMeshHit hit, coverNMSampleMaxDistOnFound, NavMesh.AllAreas)) {
                _coverPosition = hit.position;
                // Accepts the spot only if snapping left it within the angle limit of the normal,
                // so a point that slid sideways or back behind the wall is dropped.
                if(Vector3.Angle((-calculatedNewPos + _coverPosition).normalized, _coverNormal) < coverNMSampleMaxNormalAngleOnFound) {
                    memory.Add(new AIMemInfoCoverPosition(_coverPosition, _coverNormal, _blindAimType, _isCrouch));
                }
            }
        }
    }
}
