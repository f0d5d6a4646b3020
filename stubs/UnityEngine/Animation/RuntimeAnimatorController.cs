// Stand-in for the Unity engine, written from this project's callers.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// An animator controller, built in code by the host: parameters, and layers of named states.
    /// </summary>
    public class RuntimeAnimatorController : Object
    {
        public List<AnimatorControllerParameter> parameters = new List<AnimatorControllerParameter>();
        public List<AnimatorControllerLayer> layers = new List<AnimatorControllerLayer>();

        public RuntimeAnimatorController() { }

        public RuntimeAnimatorController(string name) { this.name = name; }

        public AnimatorControllerParameter AddParameter(string name, AnimatorControllerParameterType type)
        {
            var parameter = new AnimatorControllerParameter { name = name, type = type };
            parameters.Add(parameter);
            return parameter;
        }

        /// <summary>The first layer has weight 1 and an IK pass; the others start at weight 0 without.</summary>
        public AnimatorControllerLayer AddLayer(string name)
        {
            var layer = new AnimatorControllerLayer { name = name, defaultWeight = layers.Count == 0 ? 1f : 0f, iKPass = layers.Count == 0 };
            layers.Add(layer);
            return layer;
        }
    }

    public class AnimatorControllerLayer
    {
        public string name;
        public float defaultWeight;
        public bool iKPass;
        public List<AnimatorState> states = new List<AnimatorState>();
        public AnimatorState defaultState;
        public List<AnimatorStateTransition> anyStateTransitions = new List<AnimatorStateTransition>();
        public List<StateMachineBehaviour> behaviours = new List<StateMachineBehaviour>();

        /// <summary>The first state added is the default one.</summary>
        public AnimatorState AddState(string name, float length = 1f, bool loop = false, string tag = "")
        {
            var state = new AnimatorState { name = name, length = length, loop = loop, tag = tag };
            states.Add(state);
            if (defaultState == null) defaultState = state;
            return state;
        }

        public AnimatorStateTransition AddAnyStateTransition(AnimatorState destination)
        {
            var transition = new AnimatorStateTransition { destination = destination };
            anyStateTransitions.Add(transition);
            return transition;
        }

        /// <summary>A behaviour of every state of the layer.</summary>
        public T AddBehaviour<T>() where T : StateMachineBehaviour
        {
            T behaviour = ScriptableObject.CreateInstance<T>();
            behaviours.Add(behaviour);
            return behaviour;
        }
    }
}
