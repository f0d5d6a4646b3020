// Stand-in for the Unity engine, written from this project's callers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    /// <summary>What Unity's serializer does to a new object's fields: the rules of which fields it keeps,
    /// the defaults it gives them, and the copy that Instantiate makes of them.</summary>
    internal static class Serializer
    {
        const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        const int MaxDepth = 7;
        static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();

        internal static bool IsEngine(Type t) => t.Assembly == typeof(Object).Assembly;

        static bool IsBase(Type t) => t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour)
            || t == typeof(MonoBehaviour) || t == typeof(ScriptableObject) || t == typeof(object);

        /// <summary>The fields that Unity keeps: public or [SerializeField], of a type it can serialize
        /// (engine types: all their own fields).</summary>
        internal static FieldInfo[] Fields(Type type)
        {
            if (fieldCache.TryGetValue(type, out FieldInfo[] f)) return f;
            var list = new List<FieldInfo>();
            for (Type t = type; t != null && !IsBase(t); t = t.BaseType)
                foreach (FieldInfo fi in t.GetFields(Flags))
                    if (IsEngine(t) ? !typeof(Delegate).IsAssignableFrom(fi.FieldType)
                        : !fi.IsInitOnly && !fi.IsNotSerialized && (fi.IsPublic || fi.IsDefined(typeof(SerializeField), false)) && CanSerialize(fi.FieldType))
                        list.Add(fi);
            return fieldCache[type] = list.ToArray();
        }

        static bool IsSerializableClass(Type t) =>
            !t.IsAbstract && !t.IsInterface && !t.IsGenericTypeDefinition && t.IsSerializable && !typeof(Delegate).IsAssignableFrom(t)
            && !typeof(Object).IsAssignableFrom(t) && t.Assembly != typeof(object).Assembly && !t.IsPrimitive && !t.IsEnum;

        static Type ElementType(Type t) =>
            t.IsArray ? t.GetElementType() : t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) ? t.GetGenericArguments()[0] : null;

        static bool CanSerialize(Type t)
        {
            Type e = ElementType(t);
            if (e != null) return ElementType(e) == null && CanSerialize(e);
            // Any struct marked serializable passes here, including system ones such as DateTime,
            // which Unity's serializer does not keep.
            return t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)
                || t.IsValueType && (IsEngine(t) || t.IsSerializable) || IsSerializableClass(t);
        }

        static object New(Type t) =>
            t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t);

        /// <summary>Null strings become "", null lists and arrays empty ones, null [Serializable] class fields new instances.</summary>
        internal static void ApplyDefaults(object obj, int depth = 0)
        {
            if (depth > MaxDepth || IsEngine(obj.GetType())) return;
            foreach (FieldInfo f in Fields(obj.GetType()))
            {
                object v = f.GetValue(obj);
                Type t = f.FieldType, e = ElementType(t);
                if (v == null)
                {
                    if (t == typeof(string)) v = "";
                    else if (t.IsArray) v = Array.CreateInstance(e, 0);
                    else if (e != null) v = Activator.CreateInstance(t);
                    else if (IsSerializableClass(t) && !t.IsValueType) v = New(t);
                    else continue;
                    f.SetValue(obj, v);
                }
                if (IsSerializableClass(t) && !t.IsValueType) ApplyDefaults(v, depth + 1);
            }
        }

        /// <summary>Copies src's kept fields into dst; references to objects inside the copied hierarchy are
        /// pointed at their copies.</summary>
        internal static void CopyFields(object src, object dst, Dictionary<object, object> map, int depth = 0)
        {
            foreach (FieldInfo f in Fields(src.GetType()))
                f.SetValue(dst, CopyValue(f.GetValue(src), map, IsEngine(src.GetType()), depth));
        }

        static object CopyValue(object v, Dictionary<object, object> map, bool engine, int depth)
        {
            if (v == null || v is string || v.GetType().IsPrimitive || v.GetType().IsEnum) return v;
            if (v is Object o) return map.TryGetValue(o, out object m) ? m : o;
            if (map.TryGetValue(v, out object done)) return done;
            Type t = v.GetType();
            if (v is Array a)
            {
                Array na = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) na.SetValue(CopyValue(a.GetValue(i), map, engine, depth + 1), i);
                return na;
            }
            if (t.IsGenericType && (t.GetGenericTypeDefinition() == typeof(List<>) || engine && v is IList))
            {
                var nl = (IList)Activator.CreateInstance(t);
                foreach (object x in (IList)v) nl.Add(CopyValue(x, map, engine, depth + 1));
                return nl;
            }
            if (engine)
            {
                if (v is IDictionary d)
                {
                    var nd = (IDictionary)Activator.CreateInstance(t);
                    foreach (DictionaryEntry x in d) nd[x.Key] = CopyValue(x.Value, map, true, depth + 1);
                    return nd;
                }
                if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(HashSet<>)) return Activator.CreateInstance(t, v);
                if (!IsEngine(t) || t.IsValueType || depth > MaxDepth) return v;
                object copy = RuntimeHelpers.GetUninitializedObject(t);
                map[v] = copy;
                foreach (FieldInfo f in AllFields(t)) f.SetValue(copy, CopyValue(f.GetValue(v), map, true, depth + 1));
                return copy;
            }
            if (t.IsValueType || depth > MaxDepth || !IsSerializableClass(t)) return v;
            object n = New(t);
            CopyFields(v, n, map, depth + 1);
            return n;
        }

        static IEnumerable<FieldInfo> AllFields(Type type)
        {
            for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(Flags)) yield return f;
        }
    }
}
