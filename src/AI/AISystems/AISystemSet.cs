/*
 * ScriptableObject asset holding a serialized list of AI systems, exposed only as a read-only
 * view.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using UnityEngine;

namespace Assets.IntenseTPS.Scripts.AI.AISystems
{
    public class AISystemSet : ScriptableSetAI
    {
        [SerializeField] private List<AISystem> systems;
        public ReadOnlyCollection<AISystem> Systems => systems.AsReadOnly();
    }
}
