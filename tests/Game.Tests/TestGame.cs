using System;
using System.Collections;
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

        static readonly string shippedLevelData = File.ReadAllText(Path.Combine(Application.streamingAssetsPath, "level_data.xml"));

        /// <summary>Destroys every object, sets the game's static fields back to their first values, empties the data
        /// folder, seeds Random and puts back as shipped what the game writes into StreamingAssets (saves, mods, the workshop upload).</summary>
        public static void Fresh()
        {
            Engine.Reset();
            Errors.Clear();
            ResetStatics(typeof(ManagerLoader).Assembly);
            UnityEngine.Random.InitState(1);
            Application.quitRequested = false;
            string data = Application.persistentDataPath, assets = Application.streamingAssetsPath;
            if (Directory.Exists(data)) Directory.Delete(data, true);
            Directory.CreateDirectory(data);
            File.WriteAllText(Path.Combine(assets, "level_data.xml"), shippedLevelData);
            if (Directory.Exists(Path.Combine(assets, "upload"))) Directory.Delete(Path.Combine(assets, "upload"), true);
            foreach (string file in Directory.GetFiles(Path.Combine(assets, "characters_datas"), "*.esave")
                .Concat(Directory.GetFiles(Path.Combine(assets, "mods")).Where(f => !f.EndsWith(".gitkeep"))))
                File.Delete(file);
        }

        /// <summary>A fresh game with the start's boot scene built.</summary>
        public static void Boot()
        {
            Fresh();
            Run.Boot.RegisterAll();
            Run.Boot.BootScene();
        }

        /// <summary>The program started again: the engine reset, the game's statics set back and the boot scene built; the data folder is kept.</summary>
        public static void Restart()
        {
            Engine.Reset();
            ResetStatics(typeof(ManagerLoader).Assembly);
            Run.Boot.RegisterAll();
            Run.Boot.BootScene();
        }

        static List<(FieldInfo field, object value)> initial;

        /// <summary>Sets the game's static fields back to the values their types started with; collections are emptied.</summary>
        static void ResetStatics(Assembly assembly)
        {
            if (initial == null)
            {
                var types = assembly.GetTypes().Where(t => !t.ContainsGenericParameters).ToList();
                types.AddRange(types.Select(t => t.BaseType).Where(b => b != null && b.IsGenericType && b.Assembly == assembly && !b.ContainsGenericParameters).Distinct().ToList());
                initial = new List<(FieldInfo, object)>();
                foreach (Type t in types)
                {
                    RuntimeHelpers.RunClassConstructor(t.TypeHandle);
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (!f.IsLiteral) initial.Add((f, f.GetValue(null)));
                }
            }
            foreach (var (field, value) in initial)
            {
                if (value is ICollection c && c.Count == 0 && !(value is Array)) value.GetType().GetMethod("Clear", Type.EmptyTypes)?.Invoke(value, null);
                if (!field.IsInitOnly) field.SetValue(null, value);
            }
        }
    }
}
