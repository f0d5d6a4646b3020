// Stand-in for the Unity engine, written from this project's callers.

namespace UnityEngine
{
    public static class QualitySettings
    {
        static int level;

        public static void SetQualityLevel(int index) => level = index;

    }
}
