// Stand-in for the Unity engine, written from this project's callers.
namespace UnityEngine
{
    /// <summary>The state that a layer plays: names as hashes, time in loops of the state's length.</summary>
    public struct AnimatorStateInfo
    {
        public int shortNameHash { get; internal set; }
        public int fullPathHash { get; internal set; }
        public int tagHash { get; internal set; }
        public float normalizedTime { get; internal set; }
        public float length { get; internal set; }
        public float speed { get; internal set; }
        public bool loop { get; internal set; }

    }
}
