using Assets.IntenseTPS.Scripts.AI.AIMemInfos;
using Assets.IntenseTPS.Scripts.Audio;
using System.Collections;
using System.Linq;
using UnityEngine;

namespace Assets.IntenseTPS.Scripts.AI.AISensors
{
    /// <summary>
    /// Hearing memory that's updating memory with heards by OnAudioPlaying event. Auto upddates senses about playing audio distance and type.
    /// </summary>
    public class AISensorHearing : AISensorPolling
    {
        [SerializeField]
        private float highIntensityRadius = 5f;
        [SerializeField]
        private float maxHearingRadius = 50f;
        [SerializeField]
        private float iLevel_a = 80f;
        [SerializeField]
        private float iLevel_b = 50f;
        [SerializeField]
        private Vector2 inBetweenVolumeLevel = new Vector2(.1f, .75f); // when real volume between this value it will mixed to weapon shortening
        [SerializeField]
        private float mixRadiusAtMaxHearingRadius = 10;
        private static readonly float _minMixRadius = 1.5f;
        [SerializeField]
        private float mixCheckInterval = 0.2f;
        [SerializeField]
        private float removeInfoAfterTime = 30f;

        public float HighIntensityRadius { get => highIntensityRadius; set => highIntensityRadius = value; }
        public float MaxHearingRadius => maxHearingRadius;
        public float ILevel_a => iLevel_a;
        public float ILevel_b => iLevel_b;
        private Transform _transform;

        public override void OnAIStart(AIBrain ai)
        {
            base.OnAIStart(ai);
            _transform = ai.Transform;
            AudioManager.OnAudioPlaying += OnAudioPlaying;
        }
        public override bool OnUpdate()
        {
            var items = ai.Memory.Items.OfType<AIMemInfoAudio>().ToArray();

            foreach (var audioInfo in items)
                if (Time.time - audioInfo.UpdateTime > removeInfoAfterTime)
                    ai.Memory.Remove(audioInfo);

            return true;
        }

        private void OnAudioPlaying(AudioInfo _info)
        {
            if (ai == null || !ai.AiMono || _info.Owner == ai.GameObject || ai.Memory.IsFriend(_info.Owner)) return;

            ai.AiMono.StartCoroutine(OnPlaying(_info));
        }
        private IEnumerator OnPlaying(AudioInfo _info)
        {
            float _lastCheckedAt = float.MinValue;
            while (ai != null && ai.AiMono && _info != null && _info.ASource != null && _info.ASource.isPlaying)
            {
                float hearingPct = GetHearingPercentage(_info.ASource, _info.ASourceTransform);

                float finalMixRadius = Mathf.Lerp(_minMixRadius, mixRadiusAtMaxHearingRadius, Mathf.Clamp01(Mathf.InverseLerp(0, MaxHearingRadius, Vector3.Distance(_transform.position, _info.ASourceTransform.position))));

                var memInfos = ai.Memory.Items.OfType<AIMemInfoAudio>();
                Vector3 audioPos = _info.ASourceTransform.position;

                // Find and check if new audio realy close to exist one. So must be the same audio source that's using. 
                AIMemInfoAudio finded = null;
                float closestDist = float.MaxValue;
                foreach (var _audioInfo in memInfos)
                {
                    if (_audioInfo.AudioType == _info.AudioType)
                    {
                        float dist;
                        if ((dist = Vector3.Distance(audioPos, _audioInfo.Position)) < closestDist)
                        {
                            closestDist = dist;
                            finded = _audioInfo;
                        }
                    }
                }

                if (finded != null && closestDist < finalMixRadius)
                    finded.Update(Mathf.Max(hearingPct, finded.IsPlaying ? finded.AudioLevel : 0), _info.ASourceTransform.position);
                else
                    // Add new if realy far away from existing ones or it's new audio.
                    ai.Memory.Add(new AIMemInfoAudio(hearingPct, _info.ASourceTransform.position, _info.AudioType, _info.ASource));

                _lastCheckedAt = Time.time;

                yield return new WaitForSeconds(mixCheckInterval);
            }
        }
        public override void OnAgentDead() { AudioManager.OnAudioPlaying -= OnAudioPlaying; }
        /// <summary> Calculates how much we can hear that audio source with their volumes. </summary>
        private float GetHearingPercentage(AudioSource source, Transform _sourceT)
        {
            if (!source) return 0;

            float dist = Vector3.Distance(_sourceT.position, _transform.position);

            if (dist > MaxHearingRadius)  // Check if we can hear it at all
                return 0f;

            float hearingPercentage = 0f;

            if (dist < highIntensityRadius)   // Check if it in our main hear intensity area
            {
                return iLevel_a;
            }

            hearingPercentage = Mathf.Lerp(iLevel_b, 0, Mathf.InverseLerp(highIntensityRadius, maxHearingRadius, dist)); // intensity lowering with distance.

            return Mathf.InverseLerp(inBetweenVolumeLevel.x, inBetweenVolumeLevel.y, source.volume) * hearingPercentage;
        }
    }
}
