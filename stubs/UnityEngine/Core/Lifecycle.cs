// Stand-in for the Unity engine, written from this project's callers.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>Awake, OnEnable, Start, OnDisable and OnDestroy, called when Unity calls them.</summary>
    internal static class Lifecycle
    {
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly HashSet<Component> enabledNotified = new HashSet<Component>();

        internal static void Awaken(Component c)
        {
            if (c.awoken || c.IsDestroyed) return;
            c.awoken = true;
            if (!(c is MonoBehaviour mb)) return;
            behaviours.Add(mb);
            Messages.CallOn(mb, "Awake");
            if (mb.m_enabled && !mb.IsDestroyed && mb.gameObject.activeInHierarchy) Enable(mb);
        }

        internal static void AwakenTree(GameObject go)
        {
            foreach (GameObject g in go.Hierarchy(false).ToArray())
                foreach (Component c in g.components.ToArray())
                    if (g.activeInHierarchy) Awaken(c);
        }

        internal static void AwakenAsset(ScriptableObject so)
        {
            Messages.Invoke(so, "Awake", null, out _);
            Messages.Invoke(so, "OnEnable", null, out _);
        }

        static void Enable(MonoBehaviour mb)
        {
            if (enabledNotified.Add(mb)) Messages.CallOn(mb, "OnEnable");
        }

        static void Disable(MonoBehaviour mb)
        {
            if (enabledNotified.Remove(mb)) Messages.CallOn(mb, "OnDisable");
        }

        internal static void ActiveChanged(GameObject go, bool nowActive)
        {
            foreach (GameObject g in go.Hierarchy(true).ToArray())
                foreach (Component c in g.components.ToArray())
                {
                    if (nowActive && g.activeInHierarchy)
                    {
                        if (!c.awoken) Awaken(c);
                        else if (c is MonoBehaviour mb && mb.m_enabled) Enable(mb);
                    }
                    else if (!nowActive && c is MonoBehaviour mb)
                    {
                        Disable(mb);
                        Engine.StopCoroutines(mb, r => true);
                    }
                }
        }

        internal static void EnabledChanged(Behaviour b, bool value)
        {
            if (!(b is MonoBehaviour mb)) return;
            if (value) Enable(mb);
            else Disable(mb);
        }

        internal static void RunStarts()
        {
            foreach (MonoBehaviour mb in behaviours.ToArray())
            {
                if (mb.started || mb.IsDestroyed || !mb.isActiveAndEnabled) continue;
                mb.started = true;
                Messages.Invoke(mb, "Start", null, out object r);
                if (r is IEnumerator routine) mb.StartCoroutine(routine);
            }
        }

        internal static void CallAll(string method)
        {
            foreach (MonoBehaviour mb in behaviours.ToArray())
                if (mb.started && !mb.IsDestroyed && mb.isActiveAndEnabled) Messages.CallOn(mb, method);
        }

        internal static void DestroyNow(Object o)
        {
            if (o.IsDestroyed) return;
            if (o is GameObject go)
            {
                foreach (GameObject g in go.Hierarchy(true).Reverse().ToArray())
                {
                    foreach (Component c in g.components.ToArray()) Remove(c);
                    g.IsDestroyed = true;
                }
                go.transform.parent?.children.Remove(go.transform);
            }
            else if (o is Transform) Debug.LogError("Destroying the transform component is not permitted.");
            else if (o is Component c)
            {
                Remove(c);
                c.gameObject.components.Remove(c);
            }
            else
            {
                if (o is ScriptableObject)
                {
                    Messages.Invoke(o, "OnDisable", null, out _);
                    Messages.Invoke(o, "OnDestroy", null, out _);
                }
                o.IsDestroyed = true;
            }
        }

        static void Remove(Component c)
        {
            if (c.IsDestroyed) return;
            if (c is MonoBehaviour mb)
            {
                Disable(mb);
                if (mb.awoken) Messages.CallOn(mb, "OnDestroy");
                Engine.StopCoroutines(mb, r => true);
                Engine.CancelInvoke(mb, null);
                behaviours.Remove(mb);
            }
            c.OnRemoved();
            c.IsDestroyed = true;
        }

        internal static void Reset()
        {
            behaviours.Clear();
            enabledNotified.Clear();
        }
    }
}
