// Stand-in for the Unity engine, written from this project's callers.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>A state of a layer: its clip's length in seconds, speed, loop, tag, events and transitions.</summary>
    public class AnimatorState
    {
        public string name;
        public string tag;
        public float length;
        public float speed = 1f;
        public string speedParameter = "";
        public bool loop;
        public List<AnimatorStateTransition> transitions = new List<AnimatorStateTransition>();
        public List<AnimatorStateEvent> events = new List<AnimatorStateEvent>();
        public List<StateMachineBehaviour> behaviours = new List<StateMachineBehaviour>();

        public AnimatorStateTransition AddTransition(AnimatorState destination)
        {
            var transition = new AnimatorStateTransition { destination = destination };
            transitions.Add(transition);
            return transition;
        }

        /// <summary>At that normalized time the method is called by name on the Animator's object, with the parameter if one is given.</summary>
        public void AddEvent(float normalizedTime, string functionName, object parameter = null)
        {
            events.Add(new AnimatorStateEvent { normalizedTime = normalizedTime, functionName = functionName, parameter = parameter });
        }

        public T AddBehaviour<T>() where T : StateMachineBehaviour
        {
            T behaviour = ScriptableObject.CreateInstance<T>();
            behaviours.Add(behaviour);
            return behaviour;
        }
    }

    public class AnimatorStateEvent
    {
        public float normalizedTime;
        public string functionName;
        public object parameter;
    }

    /// <summary>
    /// Taken when every condition holds and, with hasExitTime, once the state has played to exitTime;
    /// a transition with neither is never taken. duration is in seconds.
    /// </summary>
    public class AnimatorStateTransition
    {
        public AnimatorState destination;
        public bool hasExitTime;
        public float exitTime = 1f;
        public float duration;
        public List<AnimatorCondition> conditions = new List<AnimatorCondition>();

        public AnimatorStateTransition AddCondition(AnimatorConditionMode mode, float threshold, string parameter)
        {
            conditions.Add(new AnimatorCondition { mode = mode, threshold = threshold, parameter = parameter });
            return this;
        }

        public AnimatorStateTransition ExitTime(float normalizedTime)
        {
            hasExitTime = true;
            exitTime = normalizedTime;
            return this;
        }

        public AnimatorStateTransition Duration(float seconds)
        {
            duration = seconds;
            return this;
        }
    }

    public enum AnimatorConditionMode { If = 1, IfNot = 2, Greater = 3, Less = 4, Equals = 6, NotEqual = 7 }

    public class AnimatorCondition
    {
        public AnimatorConditionMode mode;
        public string parameter;
        public float threshold;
    }
}
