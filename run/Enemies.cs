using Assets.IntenseTPS.Scripts.AI.AIActions;
using Assets.IntenseTPS.Scripts.AI.AIGoals;
using Assets.IntenseTPS.Scripts.AI.AISensors;
using Assets.IntenseTPS.Scripts.AI.AISystems;
using Assets.IntenseTPS.Scripts.AI.ShooterAI;
using Assets.IntenseTPS.Scripts.Common;
using System.Collections.Generic;
using UnityEngine;

namespace Run
{
    /// <summary>Enemy agents as the game joins them: an AgentHealth with the faction and an AIMonoShooter whose set assets are filled.</summary>
    public static class Enemies
    {
        /// <summary>Builds the agent and runs the two frames after which its brain has started.</summary>
        public static AIMonoShooter Shooter(Faction faction, IEnumerable<AIGoal> goals, IEnumerable<AIAction> actions,
            IEnumerable<AISensor> sensors = null, IEnumerable<AISystem> systems = null)
        {
            var go = new GameObject("Shooter-" + faction);
            go.SetActive(false);
            go.AddComponent<AgentHealth>().faction = faction;
            var ai = go.AddComponent<AIMonoShooter>();
            Fields.Set(ai, "goalSet", Fields.Set(ScriptableObject.CreateInstance<AIGoalSet>(), "goals", new List<AIGoal>(goals)));
            Fields.Set(ai, "actionSet", Fields.Set(ScriptableObject.CreateInstance<AIActionSet>(), "actions", new List<AIAction>(actions)));
            Fields.Set(ai, "sensorSet", Fields.Set(ScriptableObject.CreateInstance<AISensorSet>(), "sensors", new List<AISensor>(sensors ?? new AISensor[0])));
            Fields.Set(ai, "systemSet", Fields.Set(ScriptableObject.CreateInstance<AISystemSet>(), "systems", new List<AISystem>(systems ?? new AISystem[0])));
            go.SetActive(true);
            Engine.Frames(2);
            return ai;
        }
    }
}
