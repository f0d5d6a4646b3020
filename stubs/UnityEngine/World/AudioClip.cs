// Stand-in for the Unity engine, written from this project's callers.

namespace UnityEngine
{
    /// <summary>A named clip of some length, without samples.</summary>
    public class AudioClip : Object
    {
        public float length { get; private set; }

        AudioClip() { }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip { name = name, length = (float)lengthSamples / frequency };
    }
}
