/*
 * Turns suspicion memories into predicted positions to search. For each live suspicion it adds up
 * to generatePredictPositionCount navmesh positions, each with a spawned dummy object, at least
 * waitToAddAnotherPosTime apart, within a radius that grows with the suspicion's age. A suspicion
 * that has expired or become invalid is removed from memory together with its positions, whose
 * dummies are destroyed. A full set with no valid position left is cleared so a fresh set can be
 * generated. havePredictPos mirrors whether any valid predicted position exists, and goals are
 * reevaluated when it turns true.
 */
using Assets.IntenseTPS.Scripts.AI.AIBbDatas;
using Assets.IntenseTPS.Scripts.AI.AIMemInfos;
using Assets.IntenseTPS.Scripts.AI.AISensors;
using Assets.IntenseTPS.Scripts.AI.Other;
using Assets.IntenseTPS.Scripts.Controllers.Humanoid.Locomotion;
using System.Linq;
using UnityEngine;

namespace Assets.IntenseTPS.Scripts.AI.AISystems
{
    public class AISystemSuspicionPredict : AISystem
    {
        /// <summary>
        /// No new positions are added while memory already holds this many predicted positions,
        /// counted once at the start of each update.
        /// </summary>
        [SerializeField] private int ignoreAddingPredictPosAtCount = 20;
        [SerializeField] private float suspicionLifeTime = 60f;
        [SerializeField] private float waitToAddAnotherPosTime = 3f;
        /// <summary>
        /// Navmesh sampling attempts per generation call before giving up.
        /// </summary>
        [SerializeField] private int tryGeneratePositionAroundCount = 6;
        /// <summary>
        /// Maximum number of suspicions that may gain a position in one update.
        /// </summary>
        [SerializeField] private int maxGeneratePerUpdateCount = 4;
        [SerializeField] private float predictRadiusPerSecond = 1f;
        [SerializeField] private int generatePredictPositionCount = 3;
        [SerializeField] private Vector2 predictRadiusMinMax = new Vector2(1, 10);
        [SerializeField] private PredictDummyMono dummyPrefab;
        [SerializeField] private float maxDistanceNavMeshCheck = 1.5f;

        public override void OnUpdate(out bool needToReplan, out bool needToReevaluateGoals)
        {
            // Copied to a list because suspicions are removed from memory inside the loop.
            var suspicions = ai.Memory.Items.OfType<AIMemInfoSuspicion>().ToList();
            needToReplan = false;
            needToReevaluateGoals = false;
            bool lastFrameHavePos = ai.WorldState.CompareKey(AIWorldKeys.havePredictPos, true);
            // Reset before the loop and set to its real value at the end of the update.
            ai.WorldState.SetKey(AIWorldKeys.havePredictPos, false);

            int generatedPerFrame = 0;

            bool isPredictPositionLenghtValid = ai.Memory.Items.OfType<AIMemInfoPredictPosition>().Count() < ignoreAddingPredictPosAtCount;

            foreach (var suspicion in suspicions)
            {
                // A suspicion not updated for suspicionLifeTime seconds is treated as expired.
                bool lifeTimeRandomlyFinished = Time.time - suspicion.UpdateTime > suspicionLifeTime;

                if (lifeTimeRandomlyFinished || !suspicion.IsValid)
                {
                    foreach (var item in suspicion.PredictPositions)
                    {
                        Object.Destroy(item.predictDummy.gameObject);
                        ai.Memory.Remove(item);
                    }

                    ai.Memory.Remove(suspicion);
                    // Marks the removed suspicion object itself as timed out.
                    suspicion.TimedOut = true;
                }
                else
                {
                    // Clears only when the full count has been generated and none of them is
                    // valid.
                    if (suspicion.PredictPositions.FirstOrDefault(x => x.IsValid) == null &&
                        suspicion.PredictPositions.Count >= generatePredictPositionCount)
                    {
                        foreach (var predictPosition in suspicion.PredictPositions)
                        {
                            Object.Destroy(predictPosition.predictDummy.gameObject);
                            ai.Memory.Remove(predictPosition);
                        }
                        suspicion.PredictPositions.Clear();
                    }

                    // Once the per-update cap is reached, short-circuiting stops
                    // GeneratePredictPositions from being called for the remaining suspicions.
                    if (generatedPerFrame < maxGeneratePerUpdateCount && isPredictPositionLenghtValid && GeneratePredictPositions(suspicion))
                    {
                        generatedPerFrame++;
                    }
                }
            }

            bool haveValidPredictPosition = ai.Memory.Items.OfType<AIMemInfoPredictPosition>().Where(x => x.IsValid).FirstOrDefault() != null;
            // Goals are reevaluated only on the change from no valid position to having one.
            if (!lastFrameHavePos && haveValidPredictPosition)
            {
                needToReevaluateGoals = true;
            }
            ai.WorldState.SetKey(AIWorldKeys.havePredictPos, haveValidPredictPosition);
        }

        public override void OnAgentDead()
        {
            // Destroys the dummy objects but leaves the predicted-position entries in memory.
            foreach (var predictPosition in ai.Memory.Items.OfType<AIMemInfoPredictPosition>())
            {
                Object.Destroy(predictPosition.predictDummy.gameObject);
            }
        }

        public bool GeneratePredictPositions(AIMemInfoSuspicion _suspicion)
        {
            // Generates only when the suspicion is below its position count, a dummy prefab is
            // set, and enough time has passed since its last added position.
            if (_suspicion.PredictPositions.Count() < generatePredictPositionCount && dummyPrefab && Time.time - _suspicion.LastPosAddTime > waitToAddAnotherPosTime)
            {
                // The radius grows from the suspicion's last update time. With a rate of 1 and a
                // range of (1, 10): an age of 0 gives 1, an age of 4 s gives 5, and an age of 20 s
                // gives 21, clamped to 10.
                float predictRadius = Mathf.Clamp((Time.time - _suspicion.UpdateTime) * predictRadiusPerSecond + predictRadiusMinMax.x, predictRadiusMinMax.x, predictRadiusMinMax.y);
                for (int i = 0; i < tryGeneratePositionAroundCount; i++)
                {
                    // The agent's forward vector is scaled by a random distance within the radius,
                    // given a random whole-degree yaw from 0 to 359, offset to the suspicion
                    // position, and then sampled onto the navmesh within maxDistanceNavMeshCheck.
                    if (AISensorWanderPointGenerator.GenerateRandomNavmeshSamplePositionAround(
                        Quaternion.Euler(0, Random.Range(0, 360), 0) *(ai.Transform.forward * Random.Range(0, predictRadius)) + _suspicion.Position,
                        maxDistanceNavMeshCheck, out var randPos))
                    {
                        var preInfo = new AIMemInfoPredictPosition(_suspicion, dummyPrefab, randPos,
                            LocomSpeedType.Walk, false);

                        // The position is registered both on the suspicion and in memory, which is
                        // why removal above has to clear both.
                        _suspicion.AddPredictPos(preInfo);
                        ai.Memory.Add(preInfo);

                        // At most one position is added per call.
                        return true;
                    }
                }
            }

            return false;
        }
    }
}
