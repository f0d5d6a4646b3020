using System;
using System.Reflection;

namespace Run
{
    /// <summary>Sets and reads the serialized fields that Unity's scenes and prefabs would fill (private ones too).</summary>
    public static class Fields
    {
        const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;

        static FieldInfo Find(Type type, string field)
        {
            for (Type t = type; t != null; t = t.BaseType)
            {
                FieldInfo f = t.GetField(field, Flags | BindingFlags.DeclaredOnly);
                if (f != null) return f;
            }
            throw new MissingFieldException(type.Name, field);
        }

        /// <summary>Sets the field and returns the object, so that set-ups read as one expression.</summary>
        public static T Set<T>(T target, string field, object value)
        {
            Find(target.GetType(), field).SetValue(target, value);
            return target;
        }

        public static object Get(object target, string field) => Find(target.GetType(), field).GetValue(target);

        public static TValue Get<TValue>(object target, string field) => (TValue)Get(target, field);
    }
}
