// Stand-in for the Unity engine, written from this project's callers.
using System;
using System.IO;

namespace UnityEngine
{
    public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

    /// <summary>Logs go to Debug.output (standard error by default); lines are drawn nowhere.</summary>
    public static class Debug
    {
        public static TextWriter output = Console.Error;
        public static event Action<string, LogType> logged;

        static void Write(object message, LogType type)
        {
            string text = message?.ToString() ?? "Null";
            logged?.Invoke(text, type);
            output?.WriteLine(type == LogType.Log ? text : type + ": " + text);
        }

        public static void Log(object message) => Write(message, LogType.Log);
        /// <summary>
        /// The context is ignored here; Unity uses it to link the message to that object in the
        /// Console.
        /// </summary>
        public static void Log(object message, Object context) => Write(message, LogType.Log);
        public static void LogWarning(object message) => Write(message, LogType.Warning);
        public static void LogWarning(object message, Object context) => Write(message, LogType.Warning);
        public static void LogError(object message) => Write(message, LogType.Error);
        public static void LogError(object message, Object context) => Write(message, LogType.Error);
        public static void LogException(Exception exception) => Write(exception, LogType.Exception);
        public static void DrawRay(Vector3 start, Vector3 dir, Color color = default, float duration = 0f, bool depthTest = true) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color = default, float duration = 0f, bool depthTest = true) { }
    }
}
