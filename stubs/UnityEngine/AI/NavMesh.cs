// Stand-in for the Unity engine, written from this project's callers.
namespace UnityEngine.AI
{
    /// <summary>The walkable surface, taken as everywhere: a sample answers the point asked for.</summary>
    public static class NavMesh
    {
        public const int AllAreas = -1;

        public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int areaMask)
        {
            hit = new NavMeshHit { position = sourcePosition };
            return true;
        }
    }

    public struct NavMeshHit
    {
        public Vector3 position;
    }
}
