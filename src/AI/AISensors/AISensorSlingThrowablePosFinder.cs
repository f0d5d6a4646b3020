/*
 * Finds spots from which the AI can throw its equipped sling throwable at its selected enemy, and
 * keeps them as memory infos through the auto-removing base sensor. It tracks the current sling
 * throwable through the throwable manager's instantiate and remove events; while none is held,
 * nothing is generated or validated. Generation pairs a random navmesh point near the AI with a
 * random navmesh point near the enemy's last seen position, and validation simulates the throw arc
 * between them, marking each info usable and storing its path only if the arc is clear.
 */
using Assets.IntenseTPS.Scripts.AI.AIBbDatas;
using Assets.IntenseTPS.Scripts.AI.AIMemInfos;
using Assets.IntenseTPS.Scripts.Controllers.Humanoid.Gear.Throwable;
using Assets.IntenseTPS.Scripts.Controllers.Humanoid.Gear.Throwable.SlingThrowables;
using Assets.IntenseTPS.Scripts.Controllers.Humanoid.Locomotion;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.IntenseTPS.Scripts.AI.AISensors
{
    public class AISensorSlingThrowablePosFinder : AISensorPollingWithAutoMemInfoRemove<AIMemInfoSlingThrowableThrowPosition>
    {
        [SerializeField]
        private float maxDistanceNavMeshCheck = 2f;
        [SerializeField]
        private int tryGeneratePerUpdate = 4;
        [SerializeField]
        private float estimatedThrowHandHeight = 1.7f;
        [SerializeField]
        private float maxThrowFromPosDistanceFromSelf = 2;
        [SerializeField]
        private float maxThrowToPosDistanceFromEnemy = 2f;
        [SerializeField]
        private float maxValidDistanceFromEnemy = 3f; //Throw to pos should be this distance from enemy
        [SerializeField]
        private float maxValidDistanceFromThrowToPos = 1.5f;//EstimatedThrowFrom pos should be this distance from path end pos
        [SerializeField]
        private int maxRayCheckPerInfo = 25;
        [SerializeField]
        private LayerMask mainCharactersNLevelMask;
        [SerializeField]
        private float explosiveMaxFriendCheckRadius = 3f;

        private ThrowableManager _throwMan;
        private SlingThrowable curSlingThrowable = null;

        public override void OnAIStart(AIBrain ai)
        {
            base.OnAIStart(ai);

            // Without a throwable manager no events are hooked and curSlingThrowable stays null,
            // so this sensor neither generates nor validates.
            _throwMan = ai.Transform.GetComponent<ThrowableManager>();
            if (_throwMan)
            {
                _throwMan.OnGearInstantiate += OnThrowableInstantiate;
                _throwMan.OnBeforeRemoveLastActiveGear += OnBeforeRemoveLastActiveThrowable;
                // Covers a sling throwable that is already active when the AI starts.
                if (_throwMan.CurrentActiveGear != null && _throwMan.CurrentActiveGear.GetComponent<SlingThrowable>())
                {
                    curSlingThrowable = _throwMan.CurrentActiveGear.GetComponent<SlingThrowable>();
                }
            }
        }

        protected override bool GenerateNAddToMemory(int _spaceForNew, List<AIMemInfoSlingThrowableThrowPosition> _infosAvailableOnMemory)
        {
            if (_spaceForNew > 0 && curSlingThrowable != null)
            {
                var enemyBbData = ai.Blackboard.GetBBData<AIBbDataSelectedMemInfo<AIMemInfoEnemy>>();
                var selectedTarget = enemyBbData?.SelectedMemInfo;
                // Without a valid selected enemy, or when the world state says there is no target,
                // every stored info is marked unusable and nothing is added.
                if (selectedTarget == null || !selectedTarget.IsValid || ai.WorldState.CompareKey(AIWorldKeys.haveTarget, false))
                {
                    foreach (var memInfo in _infosAvailableOnMemory)
                    {
                        memInfo.CanThrowFrom = false;
                    }
                    return false;
                }
                // Attempts are capped by both the per-update budget and the free slots: with the
                // default 4 and 3 free slots, 3 attempts run. A failed attempt is not retried.
                for (int i = 0; i < tryGeneratePerUpdate && i < _spaceForNew; i++)
                {
                    // A random yaw and a random distance up to maxThrowFromPosDistanceFromSelf
                    // place the candidate in a disc of that radius around the AI.
                    var randomPos = Quaternion.Euler(0,Random.Range(0,360),0) * (Vector3.forward * Random.Range(0f, maxThrowFromPosDistanceFromSelf)) + ai.Transform.position;
                    if (AISensorWanderPointGenerator.GenerateRandomNavmeshSamplePositionAround(randomPos, maxDistanceNavMeshCheck,
                        out var throwFromPos)) //Can generate
                    {
                        var randomPathEndPos = Quaternion.Euler(0, Random.Range(0, 360), 0) * (Vector3.forward * Random.Range(0f, maxThrowToPosDistanceFromEnemy)) + selectedTarget.LastVisualPosition;
                        if (AISensorWanderPointGenerator.GenerateRandomNavmeshSamplePositionAround(randomPathEndPos,
                            maxDistanceNavMeshCheck,
                            out var pathEndPos))
                        {
                            // Keeps the thrower away from the landing point: with the default
                            // radius of 3, the two spots must be more than 6 apart.
                            if (Vector3.Distance(throwFromPos, pathEndPos) > explosiveMaxFriendCheckRadius * 2)
                            {
                                ai.Memory.Add(new AIMemInfoSlingThrowableThrowPosition(throwFromPos, pathEndPos,
                                    throwFromPos + Vector3.up * estimatedThrowHandHeight, LocomSpeedType.Run, true));

                            }

                        }
                    }
                }
                // Reports activity whenever attempts ran, even if every candidate was rejected.
                return true;
            }
            return false;
        }

        protected override bool CheckValidation(List<AIMemInfoSlingThrowableThrowPosition> _infosAvailableOnMemory)
        {
            // With no sling throwable or no target, this method leaves the stored infos unchanged.
            if (curSlingThrowable == null || ai.WorldState.CompareKey(AIWorldKeys.haveTarget, false))
            {
                return false;
            }
            var enemyBbData = ai.Blackboard.GetBBData<AIBbDataSelectedMemInfo<AIMemInfoEnemy>>();
            var selectedTarget = enemyBbData?.SelectedMemInfo;
            if (selectedTarget == null)
            {
                return false;
            }
            foreach (var slingMemInfo in _infosAvailableOnMemory)
            {
                // The release angle interpolates across ThrowVerticalAngle by where the info's
                // ThrowDistance sits in a range extended 20 past ThrowDistance.y; for a range of 5
                // to 15, a distance of 20 gives 0.5 and so the midway angle.
                var path = SlingThrowableDriver.GetThrowPath(curSlingThrowable.transform, slingMemInfo.EstimatedThrowFromPosition,
                    slingMemInfo.ThrowToPosition, curSlingThrowable.ThrowSpeed, Mathf.Lerp(curSlingThrowable.ThrowVerticalAngle.x,
                            curSlingThrowable.ThrowVerticalAngle.y,
                            Mathf.InverseLerp(curSlingThrowable.ThrowDistance.x, curSlingThrowable.ThrowDistance.y + 20, slingMemInfo.ThrowDistance)),
                        curSlingThrowable.LineRendererResolution, curSlingThrowable.ThrowableEnableLayerMask);
                var canThrowFrom = true;
                if (path.Count > 2)
                {
                    // Example: a 100 point path with 25 checks steps 4 points per linecast; a 10
                    // point path gives 0, which is raised to 1.
                    int rayCheckIndexIncrementAmount = Mathf.Max(1, path.Count / maxRayCheckPerInfo); //Minimum one is needed
                    for (int i = 0; i < path.Count - 1; i += rayCheckIndexIncrementAmount)
                    {
                        // Only the first hit on something other than the AI itself decides the
                        // result; a path with no hit at all stays usable.
                        if (i + rayCheckIndexIncrementAmount < path.Count &&
                            Physics.Linecast(path[i], path[i + rayCheckIndexIncrementAmount], out var hit, mainCharactersNLevelMask) &&
                            hit.collider.transform != ai.Transform)
                        {
                            //Hit is not a friend and is near both the throw to pos and the enemy, so the path is usable
                            if (!ai.Memory.IsFriend(hit.collider.gameObject) &&
                                !(Vector3.Distance(hit.point, slingMemInfo.ThrowToPosition) > maxValidDistanceFromThrowToPos) &&
                                !(Vector3.Distance(hit.point, selectedTarget.LastVisualPosition) > maxValidDistanceFromEnemy))
                            {
                                break;
                            }
                            // Any other first hit, such as a friend or geometry away from the
                            // target area, blocks the path.
                            canThrowFrom = false;
                            break;
                        }
                    }
                }
                else
                {
                    // A path of two points or fewer counts as no usable arc.
                    canThrowFrom = false;
                }

                slingMemInfo.CanThrowFrom = canThrowFrom;
                if (canThrowFrom)
                {
                    // A blocked info keeps whatever path it held before; only usable infos get the
                    // new path.
                    slingMemInfo.Path = path;
                }
            }

            return _infosAvailableOnMemory.Count > 0;
        }

        private void OnThrowableInstantiate(ThrowableBase _throwable, ThrowableDriver _throwableDriver)
        {
            if (_throwMan)
            {
                // Takes whatever gear is now active; a throwable without a SlingThrowable leaves
                // this null, which disables the sensor.
                curSlingThrowable = _throwMan.CurrentActiveGear.GetComponent<SlingThrowable>();
            }
        }

        private void OnBeforeRemoveLastActiveThrowable(ThrowableBase _throwable, ThrowableDriver _throwableDriver)
        {
            // Clearing here stops generation and validation from using a throwable that is about
            // to be removed.
            curSlingThrowable = null;
        }
    }
}
