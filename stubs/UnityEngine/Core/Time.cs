// Stand-in for the Unity engine, written from this project's callers.
namespace UnityEngine
{
    /// <summary>Game time, advanced by Engine.Frame.</summary>
    public static class Time
    {
        internal static bool inFixedStep;
        internal static float frameTime, frameDelta, fixedNow;

        public static float timeScale { get; set; } = 1f;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float deltaTime => inFixedStep ? fixedDeltaTime : frameDelta;
        public static float time => inFixedStep ? fixedNow : frameTime;
        public static float unscaledDeltaTime { get; internal set; }
        public static float unscaledTime { get; internal set; }
        public static int frameCount { get; internal set; }

        internal static void Reset()
        {
            inFixedStep = false;
            frameTime = frameDelta = fixedNow = 0;
            unscaledDeltaTime = unscaledTime = 0;
            frameCount = 0;
            timeScale = 1f;
            fixedDeltaTime = 0.02f;
        }
    }
}
