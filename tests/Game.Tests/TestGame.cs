using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    /// <summary>A fresh game for each test: the engine reset, the game's statics set back, an empty data folder.</summary>
    public static class TestGame
    {
        public static readonly List<string> Errors = new List<string>();

        [ModuleInitializer]
        internal static void Init()
        {
            Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", Path.Combine(Path.GetTempPath(), "game-tests-" + Environment.ProcessId));
            UnityEngine.Debug.output = null;
            UnityEngine.Debug.logged += (text, type) => { if (type == LogType.Exception) Errors.Add(text); };
        }

        /// <summary>Destroys every object, sets the game's static fields back to their first values and empties the data folder.</summary>
        public static void Fresh()
        {
            Engine.Reset();
            Errors.Clear();
            ResetStatics(typeof(ManagerLoader).Assembly);
            string data = Application.persistentDataPath;
            if (Directory.Exists(data)) Directory.Delete(data, true);
            Directory.CreateDirectory(data);
        }

        static void ResetStatics(Assembly assembly)
        {
            var types = assembly.GetTypes().Where(t => !t.ContainsGenericParameters).ToList();
            types.AddRange(types.Select(t => t.BaseType).Where(b => b != null && b.IsGenericType && b.Assembly == assembly && !b.ContainsGenericParameters).Distinct().ToList());
            foreach (Type t in types)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.IsLiteral && !f.IsInitOnly) f.SetValue(null, f.FieldType.IsValueType ? Activator.CreateInstance(f.FieldType) : null);
                t.TypeInitializer?.Invoke(null, null);
            }
        }
    }
}
