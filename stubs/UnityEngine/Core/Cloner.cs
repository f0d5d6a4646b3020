// Stand-in for the Unity engine, written from this project's callers.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>Instantiate: a deep copy of an object's hierarchy and components, as Unity makes it.</summary>
    internal static class Cloner
    {
        static readonly MethodInfo memberwiseClone = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);

        internal static Object Clone(Object original, Transform parent, bool worldStays, Vector3? position, Quaternion? rotation)
        {
            if (!original) throw new ArgumentException("The Object you want to instantiate is null.");
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject go = original as GameObject ?? (original as Component)?.gameObject;
            if (go != null)
            {
                GameObject clone = CloneTree(go, map);
                foreach (var pair in new List<KeyValuePair<object, object>>(map))
                    if (pair.Key is Component c && !(c is Transform))
                    {
                        var nc = (Component)pair.Value;
                        Serializer.CopyFields(c, nc, map);
                        if (c is Behaviour b) ((Behaviour)nc).m_enabled = b.m_enabled;
                        nc.OnCreated();
                    }
                clone.name = go.name + "(Clone)";
                Transform ct = clone.transform;
                if (position.HasValue)
                {
                    if (parent != null) ct.SetParent(parent, false);
                    ct.position = position.Value;
                    ct.rotation = rotation.Value;
                }
                else
                {
                    if (go.transform.parent != null)
                    {
                        ct.position = go.transform.position;
                        ct.rotation = go.transform.rotation;
                    }
                    if (parent != null) ct.SetParent(parent, worldStays);
                }
                Lifecycle.AwakenTree(clone);
                return (Object)map[original];
            }
            if (original is ScriptableObject so)
            {
                var copy = (ScriptableObject)Activator.CreateInstance(so.GetType(), true);
                map[so] = copy;
                Serializer.CopyFields(so, copy, map);
                copy.name = so.name + "(Clone)";
                Lifecycle.AwakenAsset(copy);
                return copy;
            }
            // Any other Object gets a shallow copy here, so its arrays and other reference fields
            // stay shared with the original; Unity's Instantiate copies the object's serialized
            // data instead.
            var other = (Object)memberwiseClone.Invoke(original, null);
            other.Register();
            other.name = original.name + "(Clone)";
            return other;
        }

        static GameObject CloneTree(GameObject g, Dictionary<object, object> map)
        {
            var ng = new GameObject(g.name, g.transform.GetType()) { m_active = g.m_active, tag = g.tag, layer = g.layer };
            Transform t = g.transform, nt = ng.transform;
            map[g] = ng;
            map[t] = nt;
            nt.localPosition = t.localPosition;
            nt.localRotation = t.localRotation;
            nt.localScale = t.localScale;
            for (Type ty = t.GetType(); ty != typeof(Transform); ty = ty.BaseType)
                foreach (FieldInfo f in ty.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) f.SetValue(nt, f.GetValue(t));
            foreach (Component c in g.components)
            {
                if (c is Transform || c.IsDestroyed) continue;
                var nc = (Component)Activator.CreateInstance(c.GetType(), true);
                nc.m_gameObject = ng;
                ng.components.Add(nc);
                map[c] = nc;
            }
            foreach (Transform child in t.children)
            {
                GameObject cg = CloneTree(child.gameObject, map);
                cg.transform.SetParentRaw(nt);
            }
            return ng;
        }
    }
}
