using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using Assets.IntenseTPS.Scripts.Common;
using Assets.IntenseTPS.Scripts.Controllers.Humanoid.Gear.Weapon;
using Assets.IntenseTPS.Scripts.Controls;
using Assets.IntenseTPS.Scripts.Inventory.PlayerMenu.ItemMenuTab;
using Assets.IntenseTPS.Scripts.Inventory.PlayerMenu.ItemMenuTab.ItemOptions;
using Assets.IntenseTPS.Scripts.UI;
using UnityEngine;
using UnityEngine.EventSystems;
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

        /// <summary>The boot scene, a floor, and the registered character spawned by PlayerSlot (with its rifle out if armed).</summary>
        public static Transform Player(bool armed = false)
        {
            Boot();
            GameObject floor = new GameObject("Floor", typeof(BoxCollider));
            floor.GetComponent<BoxCollider>().size = new Vector3(100, 1, 100);
            floor.transform.position = new Vector3(0, -0.5f, 0);
            PlayerSlot._curPlayerPerf = GenSingleton<GameManager>.Instance.characters[0];
            PlayerSlot.Instance.PlayerSpawn();
            Engine.Frames(2);
            if (armed)
            {
                PlayerSlot.playerTransform.GetComponent<PlayerWeaponManager>().LoadGuns(Run.Gear.FullID(Run.Gear.RifleID), "", 0, 0, 0, 0);
                Engine.Frames(2);
                Input.SetKey(DefinedControls.SwitchGun, true);
                Engine.Frame();
                Input.SetKey(DefinedControls.SwitchGun, false);
                Engine.Seconds(1);
            }
            return PlayerSlot.playerTransform;
        }

        /// <summary>Boots (or restarts), starts the campaign from its SaveTag's new-game or continue button, waits for the
        /// level and picks the character.</summary>
        public static Transform StartLevel(bool newGame = true, bool restart = false)
        {
            if (restart) Restart(); else Boot();
            SaveTag tag = UnityEngine.Object.FindObjectOfType<SaveTag>();
            Assert.True(PointerHost.Click((newGame ? tag.newGameButton : tag.continueButton).gameObject));
            Engine.Seconds(3);
            Assert.True(PointerHost.Click("CharacterOk"));
            Engine.Frames(2);
            return PlayerSlot.playerTransform;
        }

        /// <summary>Puts the item into the player's inventory as if collected.</summary>
        public static void Collect(int itemID, int count) =>
            PlayerSlot.Instance.itemTab.CollectItemQuick(Run.Gear.WorldItem(itemID, new Vector3(0, 0, 1)), true, count);

        /// <summary>Clicks the item's cell in the open player menu, then the option of that name.</summary>
        public static void ClickOption(int itemID, string option)
        {
            ItemMenuCell cell = PlayerSlot.Instance.itemTab._ItemMatrix.Matrix.SelectMany(r => r).First(c => c.IsStartCell && c.Item.ItemID == itemID);
            Assert.True(PointerHost.Click(cell.gameObject));
            ItemOptionMono button = UnityEngine.Object.FindObjectsOfType<ItemOptionMono>().First(o => o.optionScriptableClone.OptionName == option);
            Assert.True(PointerHost.Click(button.gameObject));
        }

        /// <summary>Presses the key for one frame and releases it for one.</summary>
        public static void Tap(string key)
        {
            Input.SetKey(key, true);
            Engine.Frame();
            Input.SetKey(key, false);
            Engine.Frame();
        }

        public static void NoErrors() => Assert.True(Errors.Count == 0, string.Join("\n----\n", Errors.Distinct()));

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
