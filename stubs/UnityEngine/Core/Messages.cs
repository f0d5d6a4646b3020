// Stand-in for the Unity engine, written from this project's callers.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>Messages found by name (private ones too) and called by reflection, as Unity does.</summary>
    internal static class Messages
    {
        static readonly Dictionary<(Type, string, int), MethodInfo> cache = new Dictionary<(Type, string, int), MethodInfo>();
        const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        internal static MethodInfo Find(Type type, string name, int argc)
        {
            if (cache.TryGetValue((type, name, argc), out MethodInfo m)) return m;
            for (Type t = type; m == null && t != null && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject); t = t.BaseType)
                m = t.GetMethods(Flags).FirstOrDefault(x => x.Name == name && x.GetParameters().Length == argc && !x.IsGenericMethodDefinition);
            return cache[(type, name, argc)] = m;
        }

        /// <summary>Calls the method on every MonoBehaviour of the object; true when one had it.</summary>
        internal static bool Call(GameObject go, string method, params object[] args)
        {
            bool any = false;
            foreach (Component c in go.components.ToArray())
                if (c is MonoBehaviour && !c.IsDestroyed) any |= Invoke(c, method, args, out _);
            return any;
        }

        internal static bool CallOn(Component c, string method, params object[] args) => Invoke(c, method, args, out _);

        internal static bool Invoke(object target, string method, object[] args, out object result)
        {
            result = null;
            args ??= new object[0];
            MethodInfo m = Find(target.GetType(), method, args.Length);
            if (m != null && m.GetParameters().Where((p, i) => args[i] != null && !p.ParameterType.IsInstanceOfType(args[i])).Any()) m = null;
            if (m == null && args.Length > 0) { m = Find(target.GetType(), method, 0); args = new object[0]; }
            if (m == null) return false;
            try { result = m.Invoke(target, args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
            return true;
        }
    }
}
