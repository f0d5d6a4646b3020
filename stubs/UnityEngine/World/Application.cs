// Stand-in for the Unity engine, written from this project's callers.
using System;
using System.IO;

namespace UnityEngine
{
    public static class Application
    {
        /// <summary>The StreamingAssets folder next to the program.</summary>
        public static string streamingAssetsPath => Path.Combine(AppContext.BaseDirectory, "StreamingAssets");

        /// <summary>UNITY_PERSISTENT_DATA_PATH if set, else a folder under the user's local application data.</summary>
        public static string persistentDataPath =>
            Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH") is string path && path != ""
                ? path
                : Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Game");

        public static string version => "1.0";
        public static bool isPlaying => true;
        public static bool isEditor => false;
        public static int targetFrameRate { get; set; } = -1;

        /// <summary>Set by Quit; the host ends its loop on it.</summary>
        public static bool quitRequested { get; set; }

        public static event Action quitting;

        public static void Quit()
        {
            quitRequested = true;
            quitting?.Invoke();
        }
    }
}
