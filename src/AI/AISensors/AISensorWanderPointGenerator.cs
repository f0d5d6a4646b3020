/*
 * Polling sensor that fills memory with random wander destinations on the navigation mesh. When
 * _spaceForNew is positive, it picks a base point: the agent's start, its current position, or a
 * random patrol point from memory. It then tries a limited number of random offsets around that
 * point and keeps each one that snaps to the NavMesh.
 */
using Assets.IntenseTPS.Scripts.AI.AIMemInfos;
using System.Linq;
using UnityEngine;
using UnityEngine.AI;

namespace Assets.IntenseTPS.Scripts.AI.AISensors
{
    public class AISensorWanderPointGenerator : AISensorPollingWithAutoMemInfoRemove<AIMemInfoWanderPosition>
    {
        [SerializeField]
        float maxDistanceNavMeshCheck = 2f;

        [SerializeField]
        TakeBaseTypeAs takeBaseAs = TakeBaseTypeAs.StartPosition;

        /// <summary>
        /// Captured in OnAIStart, so StartPosition mode needs that call to have run first.
        /// </summary>
        Vector3 agentStartPosition;

        [SerializeField]
        int tryGeneratePerUpdate = 2;

        [SerializeField]
        Vector2 randomDistanceInBetween = new Vector2(5f, 15f);

        enum TakeBaseTypeAs
        {
            PatrolPoints,
            StartPosition,
            CurrentPosition
        }

        public override void OnAIStart(AIBrain ai)
        {
            base.OnAIStart(ai);
            agentStartPosition = ai.Transform.position;
        }

        protected override bool GenerateNAddToMemory(int _spaceForNew, System.Collections.Generic.List<AIMemInfoWanderPosition> _infosOnMemory)
        {
            if (_spaceForNew > 0)
            {
                Vector3 takenPos;

                if (takeBaseAs == TakeBaseTypeAs.CurrentPosition)
                {
                    takenPos = ai.Transform.position;
                }
                else if (takeBaseAs == TakeBaseTypeAs.StartPosition)
                {
                    takenPos = agentStartPosition;
                }
                else
                {
                    var predicatePatrolPointsGoMems = ai.Memory.Items.OfType<AIMemInfoPatrolPosition>();

                    // PatrolPoints mode with no patrol entries is the only path that returns
                    // false; every other path returns true, even when no point was added.
                    if (predicatePatrolPointsGoMems.Count() == 0)
                        return false;

                    takenPos = predicatePatrolPointsGoMems.ElementAt(Random.Range(0, predicatePatrolPointsGoMems.Count())).Position;
                }

                // At most the smaller of tryGeneratePerUpdate and _spaceForNew attempts run;
                // failed snaps are not retried this update.
                for (int i = 0; i < tryGeneratePerUpdate && i < _spaceForNew; i++)
                {
                    // Integer Random.Range excludes its upper bound, giving whole degrees 0 to
                    // 359.
                    Quaternion rot = Quaternion.Euler(0f, Random.Range(0, 360), 0f);
                    // Agent forward turned by that yaw and scaled to a random length between x and
                    // y (5 to 15 by default), then added to the base point.
                    Vector3 destPoint = rot * ((ai.Transform.forward) * Random.Range(randomDistanceInBetween.x, randomDistanceInBetween.y))
                        + takenPos;

                    if (GenerateRandomNavmeshSamplePositionAround(destPoint, maxDistanceNavMeshCheck, out Vector3 samplePos))
                    {
                        ai.Memory.Add(new AIMemInfoWanderPosition(samplePos));
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Snaps a point to the nearest NavMesh position within maxDistance; on failure it returns
        /// false and outputs Vector3.zero, which callers must ignore.
        /// </summary>
        public static bool GenerateRandomNavmeshSamplePositionAround(Vector3 position, float maxDistance, out Vector3 _samplePos, int areaMask = NavMesh.AllAreas)
        {
            if (NavMesh.SamplePosition(position, out NavMeshHit hit, maxDistance, areaMask))
            {
                _samplePos = hit.position;
                return true;
            }

            _samplePos = Vector3.zero;
            return false;
        }      
    }
}
