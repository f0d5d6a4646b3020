/*
 * Builds a memory entry for a patrol route. Each local route position is turned into world space
 * through the route's transform, wrapped in a patrol position, added to the given memory and kept
 * in route order in a read-only list. The patrol type comes from the route and defaults to
 * Sequenced when the route is missing or destroyed.
 */
using Assets.IntenseTPS.Scripts.AI.Other;
using System.Collections.Generic;
using UnityEngine;
using System.Collections.ObjectModel;
using Assets.IntenseTPS.Scripts.Controllers.Humanoid.Locomotion;

namespace Assets.IntenseTPS.Scripts.AI.AIMemInfos
{
    public class AIMemInfoPatrolRoute : AIMemInfo
    {
        public PatrolType PatrolType
        {
            get
            {
                if (!PatrolRoute)
                    return PatrolType.Sequenced;

                return PatrolRoute.PatrolType;
            }
        }

        public ReadOnlyCollection<AIMemInfoPatrolPosition> PatrolPositions
        {
            get
            {
                return patrolPositionInfos.AsReadOnly();
            }
        }

        public PatrolRoute PatrolRoute { get; private set; }
        private List<AIMemInfoPatrolPosition> patrolPositionInfos;

        public AIMemInfoPatrolRoute(PatrolRoute _route, AIMemory memory)
        {
            PatrolRoute = _route;
            patrolPositionInfos = new List<AIMemInfoPatrolPosition>();

            // With no memory, no positions are created and the list stays empty.
            if (memory != null)
            {
                foreach (Vector3 pos in _route.PatrolPositions)
                {
                    AIMemInfoPatrolPosition aip = new AIMemInfoPatrolPosition(PatrolRoute.transform.TransformPoint(pos));
                    memory.Add(aip);
                    patrolPositionInfos.Add(aip);
                }
            }
        }
    }
}
