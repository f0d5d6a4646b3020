// Stand-in for the Unity engine, written from this project's callers.
namespace UnityEngine
{
    /// <summary>The transition that a layer is in; nameHash is the hash of "From -> To".</summary>
    public struct AnimatorTransitionInfo
    {
        public int nameHash { get; internal set; }
        public float normalizedTime { get; internal set; }
    }
}
