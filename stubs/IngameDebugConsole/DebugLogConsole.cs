// Stand-in for the game's copy of IngameDebugConsole, written from this project's callers.
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

namespace IngameDebugConsole
{
    /// <summary>Commands kept by name (a later one of the same name replaces the earlier), run from a typed line: the name, then the parameter.</summary>
    public static class DebugLogConsole
    {
        class Command
        {
            public string description;
            public Type parameter;
            public Action<object> run;
        }

        static readonly Dictionary<string, Command> commands = new Dictionary<string, Command>();

        static DebugLogConsole()
        {
            Engine.OnReset += commands.Clear;
        }

        public static void AddCommand(string command, string description, Action method) =>
            commands[command] = new Command { description = description, run = _ => method() };

        /// <summary>T is string, float or bool.</summary>
        public static void AddCommand<T>(string command, string description, Action<T> method) =>
            commands[command] = new Command { description = description, parameter = typeof(T), run = value => method((T)value) };

        /// <summary>Runs a line such as "speed 2" or "god 1" and tells what happened. A bool is 1, 0, true or false; a string is the rest of the line.</summary>
        public static string ExecuteCommand(string line)
        {
            string[] parts = line.Trim().Split((char[])null, 2, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0) return "no command given";
            if (!commands.TryGetValue(parts[0], out Command command)) return "unknown command: " + parts[0];
            if (command.parameter == null)
            {
                command.run(null);
                return "ran " + parts[0];
            }
            if (parts.Length < 2) return parts[0] + " needs a parameter: " + command.description;
            string text = parts[1].Trim();
            object value;
            if (command.parameter == typeof(string)) value = text;
            else if (command.parameter == typeof(float) && float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out float number)) value = number;
            else if (command.parameter == typeof(bool) && (text == "1" || text == "0")) value = text == "1";
            else if (command.parameter == typeof(bool) && bool.TryParse(text, out bool flag)) value = flag;
            else return "cannot read '" + text + "' as " + command.parameter.Name + " for " + parts[0];
            command.run(value);
            return "ran " + parts[0] + " " + text;
        }
    }
}
