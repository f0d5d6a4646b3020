// Stand-in for the Unity engine, written from this project's callers.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Keys, mouse buttons, axes and the mouse position as the host sets them; what is set between two frames
    /// takes effect at the start of the next one, so a key is "down" or "up" for exactly one frame.
    /// </summary>
    public static class Input
    {
        static readonly HashSet<string> pendingKeys = new HashSet<string>();
        static readonly Dictionary<string, float> pendingAxes = new Dictionary<string, float>();
        static Vector3 pendingMouse;
        static HashSet<string> keys = new HashSet<string>(), lastKeys = new HashSet<string>();
        static Dictionary<string, float> axes = new Dictionary<string, float>();

        static Input()
        {
            Engine.OnReset += Reset;
        }

        /// <summary>Host: presses or releases a key by its name ("w", "space", "left shift"...).</summary>
        public static void SetKey(string name, bool down)
        {
            if (down) pendingKeys.Add(name);
            else pendingKeys.Remove(name);
        }

        public static void SetAxis(string axisName, float value) => pendingAxes[axisName] = value;

        public static void SetMouse(Vector2 position) => pendingMouse = position;

        internal static void BeginFrame()
        {
            lastKeys = keys;
            keys = new HashSet<string>(pendingKeys);
            axes = new Dictionary<string, float>(pendingAxes);
            mousePosition = pendingMouse;
        }

        static void Reset()
        {
            pendingKeys.Clear();
            pendingAxes.Clear();
            pendingMouse = Vector3.zero;
            BeginFrame();
            lastKeys.Clear();
        }

        public static bool GetKey(string name) => keys.Contains(name);
        public static bool GetKeyDown(string name) => keys.Contains(name) && !lastKeys.Contains(name);
        public static bool GetKeyUp(string name) => !keys.Contains(name) && lastKeys.Contains(name);
        public static bool GetKeyDown(KeyCode key) => GetKeyDown(key.ToString().ToLowerInvariant());

        public static bool GetMouseButton(int button) => GetKey("mouse " + button);

        public static float GetAxis(string axisName) => axes.TryGetValue(axisName, out float value) ? value : 0f;

        public static Vector3 mousePosition { get; private set; }

        public static bool anyKeyDown => keys.Any(k => !lastKeys.Contains(k));
    }

    public enum KeyCode { T = 116, Y = 121 }
}
