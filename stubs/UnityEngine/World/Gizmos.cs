// Stand-in for the Unity engine, written from this project's callers.

namespace UnityEngine
{
    /// <summary>Draws nothing: keeps its color and matrix.</summary>
    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;
        public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;

        public static void DrawLine(Vector3 from, Vector3 to) { }

        public static void DrawWireSphere(Vector3 center, float radius) { }
    }
}
