// Stand-in for the Unity engine, written from this project's callers.

namespace UnityEngine
{
    public static class RenderSettings
    {
        public static Color ambientLight { get; set; }
    }
}
