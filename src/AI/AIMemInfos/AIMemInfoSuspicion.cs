using System.Collections.Generic;
using Assets.IntenseTPS.Scripts.AI.AISensors;
using UnityEngine;

namespace Assets.IntenseTPS.Scripts.AI.AIMemInfos
{
    /// <summary>
    /// A small piece of information that represents a potential enemy position in the environment.
    /// </summary>
    public abstract class AIMemInfoSuspicion : AIMemInfo
    {
        /// <summary>
        /// Most of the time this will be the lastVisiblePosition of a lost AIMemInfoEnemy or the enemy position of a fired bullet 
        /// </summary>
        public abstract Vector3 Position { get; }
        public List<AIMemInfoPredictPosition> PredictPositions { get; private set; }
        public override bool IsValid
        {
            get
            {
                return base.IsValid && !IsUnvalidBySensor && !IsBeingCheckedByFriend;
            }
        }

        public float LastPosAddTime { get; private set; }
        public bool IsBeingCheckedByFriend { get; set; }
        public bool IsUnvalidBySensor { get; set; }

        public AIMemInfoSuspicion()
        {
            PredictPositions = new List<AIMemInfoPredictPosition>();
        }

        public void AddPredictPos(AIMemInfoPredictPosition pp)
        {
            LastPosAddTime = Time.time;
            PredictPositions.Add(pp);
        }

        public abstract bool MatchingWithEnemy(AIMemInfoEnemy _enemyInfo, AISensorEnemyManager _manager);
    }
}
