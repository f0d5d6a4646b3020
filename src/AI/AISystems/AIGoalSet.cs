/*
 * Serialized asset listing AI goals, exposed read-only so callers cannot change the list through
 * Goals.
 */
using Assets.IntenseTPS.Scripts.AI.AIGoals;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using UnityEngine;

namespace Assets.IntenseTPS.Scripts.AI.AISystems
{
    public class AIGoalSet : ScriptableSetAI
    {
        [SerializeField]
        private List<AIGoal> goals;
        public ReadOnlyCollection<AIGoal> Goals { get { return goals.AsReadOnly(); } }
    }
}
