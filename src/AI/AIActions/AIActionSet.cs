/*
 * Holds a list of AI actions assigned in the inspector and exposes it as read-only; each access to
 * Actions creates a new read-only wrapper.
 */
using Assets.IntenseTPS.Scripts.AI.AISystems;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using UnityEngine;

namespace Assets.IntenseTPS.Scripts.AI.AIActions
{
    public class AIActionSet : ScriptableSetAI
    {
        [SerializeField]
        private List<AIAction> actions;

        public ReadOnlyCollection<AIAction> Actions => actions.AsReadOnly();
    }
}
