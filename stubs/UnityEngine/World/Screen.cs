// Stand-in for the Unity engine, written from this project's callers.

namespace UnityEngine
{
    /// <summary>The screen's size (set by the host, 1920x1080 by default) and display settings as data.</summary>
    public static class Screen
    {
        public static int width { get; set; } = 1920;
        public static int height { get; set; } = 1080;
        public static bool fullScreen { get; set; } = true;

        public static Resolution[] resolutions => new[] { new Resolution { width = width, height = height, refreshRate = 60 } };

        public static void SetResolution(int width, int height, bool fullscreen, int preferredRefreshRate)
        {
            Screen.width = width;
            Screen.height = height;
            fullScreen = fullscreen;
        }
    }

    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
        public int refreshRate { get; set; }
    }
}
