/*
 * A spot where a suspected enemy might be, tied to its suspicion and to a PredictDummyMono spawned
 * under TemporaryObjects at that spot, which points back to this info. It stays valid only while
 * it is free, reachable and not yet seen, and its suspicion is still valid.
 */
using Assets.IntenseTPS.Scripts.AI.Other;
using Assets.IntenseTPS.Scripts.Common;
using Assets.IntenseTPS.Scripts.Controllers.Humanoid.Locomotion;
using UnityEngine;

namespace Assets.IntenseTPS.Scripts.AI.AIMemInfos
{
    public class AIMemInfoPredictPosition : AIMemInfoGoToPosition
    {
        public AIMemInfoSuspicion MatchingSuspicion { get; private set; }
        /// <summary>
        /// Set from outside once the spot has been seen, which invalidates this prediction.
        /// </summary>
        public bool HasSeen { get; set; }
        public PredictDummyMono predictDummy { get; private set; }
        public override bool IsValid
        {
            get
            {
                return base.IsValid && !HasSeen && MatchingSuspicion != null && MatchingSuspicion.IsValid;
            }
        }

        public AIMemInfoPredictPosition(AIMemInfoSuspicion matchingSusp, PredictDummyMono pdMonoPrefab, Vector3 _position, LocomSpeedType _speedType = LocomSpeedType.Walk, bool _useAutoBreak = false) : base(_position, _speedType, _useAutoBreak)
        {
            predictDummy = MonoBehaviour.Instantiate<PredictDummyMono>(pdMonoPrefab, TemporaryObjects._Transform);
            predictDummy.transform.position = _position;
            predictDummy.matchingPredictPos = this;
            MatchingSuspicion = matchingSusp;
        }
    }
}
