// Stand-in for the Unity engine, written from this project's callers.
using UnityEngine.Audio;

namespace UnityEngine
{
    /// <summary>
    /// Plays nothing: isPlaying stays true for the clip's length from Play (a loop until Stop), from PlayOneShot,
    /// and from the source's creation when playOnAwake is set, in unscaled time.
    /// </summary>
    public class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public bool loop { get; set; }
        public float volume { get; set; } = 1f;
        public bool playOnAwake { get; set; } = true;
        public AudioMixerGroup outputAudioMixerGroup { get; set; }

        bool playing;
        float playStart;
        float oneShotsEnd = float.NegativeInfinity;

        internal override void OnCreated()
        {
            playing = playOnAwake;
            playStart = Time.unscaledTime;
            oneShotsEnd = float.NegativeInfinity;
        }

        public bool isPlaying => isActiveAndEnabled
            && (playing && clip != null && (loop || Time.unscaledTime < playStart + clip.length) || Time.unscaledTime < oneShotsEnd);

        public void Play()
        {
            playing = true;
            playStart = Time.unscaledTime;
        }

        public void PlayOneShot(AudioClip clip, float volumeScale = 1f)
        {
            if (clip != null) oneShotsEnd = Mathf.Max(oneShotsEnd, Time.unscaledTime + clip.length);
        }

        public void Stop()
        {
            playing = false;
            oneShotsEnd = float.NegativeInfinity;
        }
    }
}
