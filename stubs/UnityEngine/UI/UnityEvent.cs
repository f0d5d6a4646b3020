// Stand-in for the Unity engine, written from this project's callers.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    /// <summary>
    /// The listeners of an event, called in the order they were added. Each is kept as its target and method,
    /// so that Instantiate points a listener on a component of the copied hierarchy at the copy, as it does
    /// with the events wired in Unity's inspector.
    /// </summary>
    [Serializable]
    public abstract class UnityEventBase
    {
        class Call
        {
            public object target;
            public MethodInfo method;
        }

        List<Call> calls = new List<Call>();

        protected void Add(Delegate d) => calls.Add(new Call { target = d.Target, method = d.Method });
        protected void Remove(Delegate d) => calls.RemoveAll(c => ReferenceEquals(c.target, d.Target) && c.method == d.Method);

        protected T[] Listeners<T>() where T : Delegate =>
            calls.ConvertAll(c => (T)Delegate.CreateDelegate(typeof(T), c.target, c.method)).ToArray();
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => Add(call);
        public void RemoveListener(UnityAction call) => Remove(call);

        public void Invoke()
        {
            foreach (UnityAction call in Listeners<UnityAction>()) call();
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => Add(call);
        public void RemoveListener(UnityAction<T0> call) => Remove(call);

        public void Invoke(T0 arg0)
        {
            foreach (UnityAction<T0> call in Listeners<UnityAction<T0>>()) call(arg0);
        }
    }
}
