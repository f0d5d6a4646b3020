// Stand-in for the Unity engine, written from this project's callers.
namespace UnityEngine
{
    /// <summary>Cloth simulation, kept as data: only its enabled flag is used.</summary>
    public class Cloth : Component
    {
        public bool enabled = true;
    }
}
