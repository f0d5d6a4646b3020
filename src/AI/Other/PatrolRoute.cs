/*
 * Serialized patrol data that an agent receives through its memory. AddToAgent wraps this route in
 * an AIMemInfoPatrolRoute built with the brain's memory and adds it to that memory.
 */
using Assets.IntenseTPS.Scripts.AI.AIMemInfos;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.IntenseTPS.Scripts.AI.Other
{
    public class PatrolRoute : MonoBehaviour
    {
        [SerializeField]
        private PatrolType patrolType;
        [SerializeField]
        private List<Vector3> patrolPositions;
        public PatrolType PatrolType { get { return patrolType; } }
        public List<Vector3> PatrolPositions { get { return patrolPositions; } }

        public void AddToAgent(AIBrain ai)
        {
            // A null brain is ignored, so nothing is added.
            if (ai == null)
                return;

            ai.Memory.Add(new AIMemInfoPatrolRoute(this, ai.Memory));
        }

    }
}
