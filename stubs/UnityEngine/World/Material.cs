// Stand-in for the Unity engine, written from this project's callers.

namespace UnityEngine
{
    /// <summary>A material asset: a name and nothing drawn.</summary>
    public class Material : Object
    {
    }
}
