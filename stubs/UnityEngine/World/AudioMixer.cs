// Stand-in for the Unity engine, written from this project's callers.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Audio
{
    /// <summary>A mixer as data: its groups by path and its exposed parameters.</summary>
    public class AudioMixer : Object
    {
        List<AudioMixerGroup> groups = new List<AudioMixerGroup>();
        Dictionary<string, float> parameters = new Dictionary<string, float>();

        public AudioMixerGroup[] FindMatchingGroups(string subPath) => groups.Where(g => g.path.Contains(subPath)).ToArray();

        public bool SetFloat(string name, float value)
        {
            parameters[name] = value;
            return true;
        }

        public bool GetFloat(string name, out float value) => parameters.TryGetValue(name, out value);
    }

    public class AudioMixerGroup : Object
    {
        internal readonly string path;

        internal AudioMixerGroup(AudioMixer mixer, string path)
        {
            audioMixer = mixer;
            this.path = path;
            name = path.Substring(path.LastIndexOf('/') + 1);
        }

        public AudioMixer audioMixer { get; private set; }
    }
}
