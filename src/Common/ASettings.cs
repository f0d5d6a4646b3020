/*
 * Saves and loads the public instance fields of a settings component as one JSON object keyed by
 * field name, in a file under Application.persistentDataPath. Awake loads the file when it exists,
 * then fills empty key bindings of a Settings object from DefinedControls' defaults. SaveToFile
 * writes the current values back. Both directions walk the same field list from SavedFields, so
 * every field that is saved is also read back.
 */
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text.Json;
using Assets.IntenseTPS.Scripts.Controls;
using UnityEngine;

namespace Assets.IntenseTPS.Scripts.Common
{
    /// <summary>
    /// Keeps the public fields of the settings object in "setting.txt" under
    /// Application.persistentDataPath, as JSON. Without the file the fields keep their defaults.
    /// </summary>
    public abstract class ASettings : MonoBehaviour
    {
        private static string FilePath
        {
            get
            {
                return Path.Combine(Application.persistentDataPath, "setting.txt");
            }
        }

        protected void Awake()
        {
            if (File.Exists(FilePath))
            {
                LoadFromFile();
            }

            // UserInput reads the bindings in its Awake, so a first start gets the default ones.
            Settings settings = this as Settings;
            // Runs after loading, so bindings read from the file win; only a null or empty array
            // is replaced.
            if (settings != null && (settings.keyBinds == null || settings.keyBinds.Length == 0))
            {
                // Cloned, so later edits to the settings leave the default array untouched.
                settings.keyBinds = (string[])DefinedControls.defaultKeyBinds.Clone();
            }
        }

        public void SaveToFile(bool _prettyPrint = false)
        {
            Dictionary<string, object> values = new Dictionary<string, object>();
            foreach (FieldInfo field in SavedFields())
            {
                values[field.Name] = field.GetValue(this);
            }

            JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true, WriteIndented = _prettyPrint };
            // Makes the folder if it is absent, so a first save does not fail on a missing
            // directory.
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllText(FilePath, JsonSerializer.Serialize(values, options));
        }

        private void LoadFromFile()
        {
            JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true };
            using (JsonDocument document = JsonDocument.Parse(File.ReadAllText(FilePath)))
            {
                foreach (FieldInfo field in SavedFields())
                {
                    JsonElement value;
                    // A field with no entry in the file keeps its current value, so a file written
                    // with fewer fields still loads.
                    if (document.RootElement.TryGetProperty(field.Name, out value))
                    {
                        field.SetValue(this, JsonSerializer.Deserialize(value.GetRawText(), field.FieldType, options));
                    }
                }
            }
        }

        private IEnumerable<FieldInfo> SavedFields()
        {
            foreach (FieldInfo field in GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
            {
                // Keeps only fields declared on ASettings or a subclass, leaving out public fields
                // of the types above it.
                if (typeof(ASettings).IsAssignableFrom(field.DeclaringType))
                {
                    yield return field;
                }
            }
        }
    }
}
