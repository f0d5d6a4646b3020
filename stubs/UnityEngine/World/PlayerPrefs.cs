// Stand-in for the Unity engine, written from this project's callers.
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace UnityEngine
{
    /// <summary>Kept in a file under persistentDataPath, read when first needed and again when that path changes.</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, float> floats;
        static string loadedFrom;

        static string FilePath => Path.Combine(Application.persistentDataPath, "playerprefs.txt");

        static Dictionary<string, float> Values
        {
            get
            {
                if (floats != null && loadedFrom == FilePath) return floats;
                loadedFrom = FilePath;
                floats = new Dictionary<string, float>();
                if (File.Exists(loadedFrom))
                    foreach (string line in File.ReadAllLines(loadedFrom))
                    {
                        int tab = line.LastIndexOf('\t');
                        if (tab > 0) floats[line.Substring(0, tab)] = float.Parse(line.Substring(tab + 1), CultureInfo.InvariantCulture);
                    }
                return floats;
            }
        }

        public static bool HasKey(string key) => Values.ContainsKey(key);

        public static float GetFloat(string key, float defaultValue = 0f) => Values.TryGetValue(key, out float value) ? value : defaultValue;

        public static void SetFloat(string key, float value)
        {
            Values[key] = value;
            // Each change is written to disk at once, whereas Unity keeps it in memory until Save
            // or until the application quits.
            Save();
        }

        public static void Save()
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            var lines = new List<string>();
            foreach (var pair in Values) lines.Add(pair.Key + "\t" + pair.Value.ToString("R", CultureInfo.InvariantCulture));
            File.WriteAllLines(FilePath, lines);
        }
    }
}
