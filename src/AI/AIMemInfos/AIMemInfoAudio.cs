/*
 * Holds one heard sound in an agent's memory: its level, position, type and the AudioSource
 * playing it. Confidence is the level divided by 100. It is set in the constructor and again on
 * each Update, which also stamps UpdateTime with the current game time.
 */
using UnityEngine;
using Assets.IntenseTPS.Scripts.Audio;

namespace Assets.IntenseTPS.Scripts.AI.AIMemInfos
{
    public class AIMemInfoAudio : AIMemInfo
    {
        float _confidence = 0f;
 
        public float AudioLevel { get; private set; }
        public Vector3 Position { get; private set; }
        public PlayingAudioType AudioType { get; private set; }

        AudioSource source;
        /// <summary>
        /// A null or destroyed source reads as not playing.
        /// </summary>
        public bool IsPlaying => source != null && source.isPlaying;

        public override float Confidence => _confidence;

        public AIMemInfoAudio(float _audioLevel, Vector3 _position, PlayingAudioType _audioType, AudioSource _source)
        {
            Position = _position;
            AudioLevel = _audioLevel;
            AudioType = _audioType;

            // A level of 50 gives 0.5, and nothing clamps levels above 100.
            _confidence = _audioLevel / 100f;

            this.source = _source;
        }

        public void Update(float _audioLevel, Vector3 _position)
        {
            Position = _position;
            AudioLevel = _audioLevel;

            UpdateTime = Time.time;

            _confidence = _audioLevel / 100f;
        }

        public override string ToString()
        {
            return $"Hearing | Pos = {Position} | AudioLevel = {AudioLevel:0.00}";
        }
    }
}
