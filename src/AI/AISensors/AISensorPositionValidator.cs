/*
 * Marks each go-to-position memory info as free or blocked on every poll. A position is free only
 * when the navigation mesh has a point within the sample distance of it and a vertical capsule
 * standing on that point overlaps no collider in the invalidate mask other than the AI's own
 * object.
 */
using System.Linq;
using Assets.IntenseTPS.Scripts.AI.AIMemInfos;
using UnityEngine;
using UnityEngine.AI;

namespace Assets.IntenseTPS.Scripts.AI.AISensors
{
    public class AISensorPositionValidator : AISensorPolling
    {
        [SerializeField]
        private float capsuleRadius = 0.5f; //To test position if free
        [SerializeField]
        private float capsuleCenterHeight = 0.9f;
        [SerializeField]
        private float capsulePointsDistance = 0.3f;
        [SerializeField]
        private float navMeshSamplePointMaxDist = 2f;
        [SerializeField]
        private LayerMask invalidateMask;


        public override bool OnUpdate()
        {
            var allGoToPosInfos = ai.Memory.Items.OfType<AIMemInfoGoToPosition>();
            foreach (var goToPosInfo in allGoToPosInfos)
            {
                CheckPositionValidation(goToPosInfo, ai.Transform);
            }
            return true;
        }

        private void CheckPositionValidation(AIMemInfoGoToPosition memInfo, Transform _transform)
        {
            if (memInfo == null)
            {
                return;
            }
            // With no navmesh point within navMeshSamplePointMaxDist, the position is marked
            // blocked without any physics test.
            if (!NavMesh.SamplePosition(memInfo.Position, out var navMeshSamplePointHit, navMeshSamplePointMaxDist, NavMesh.AllAreas))
            {
                memInfo.PositionFree = false;
                return;
            }
            // With the defaults, the capsule segment runs from 0.6 to 1.2 above the sampled point,
            // and with radius 0.5 the capsule covers heights 0.1 to 1.7.
            var checkCapsuleCenteredPos = navMeshSamplePointHit.position + _transform.up * capsuleCenterHeight;
            var capsuleOverlaps = Physics.OverlapCapsule(
                                            checkCapsuleCenteredPos - _transform.up * capsulePointsDistance,
                                            checkCapsuleCenteredPos + _transform.up * capsulePointsDistance,
                                            capsuleRadius, invalidateMask);
            memInfo.PositionFree = true;
            foreach (var capsuleOverlap in capsuleOverlaps)
            {
                // The AI's own object is skipped so its own body does not block a spot it is
                // standing on.
                if (capsuleOverlap.gameObject != _transform.gameObject)
                {
                    memInfo.PositionFree = false;
                    return;
                }
            }
        }
    }
}
