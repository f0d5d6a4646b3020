/*
 * Tracks playing audio sources grouped by owner object and raises static events when each starts,
 * while it plays and when it ends. IAmBeingPlayed registers a source, fires OnAudioStartedPlaying
 * and starts a coroutine on the singleton instance. That coroutine fires OnAudioPlaying about once
 * a second until the source stops or is destroyed. It then removes the entry, fires OnAudioPlayed
 * and drops the owner's list once it is empty.
 */
using Assets.IntenseTPS.Scripts.Common;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using UnityEngine;	
 
namespace Assets.IntenseTPS.Scripts.Audio
{    
    public class AudioManager : GenSingleton<AudioManager>
    {
        private Dictionary<GameObject, List<AudioInfo>> activeAudios;

        public static event AudioEventHandler OnAudioStartedPlaying;
        public static event AudioEventHandler OnAudioPlaying;
        public static event AudioEventHandler OnAudioPlayed;

        /// <summary>
        /// Throws KeyNotFoundException for an owner with nothing playing, because emptied lists are
        /// removed from the dictionary.
        /// </summary>
        public ReadOnlyCollection<AudioInfo> this[GameObject _owner] { get { return activeAudios[_owner].AsReadOnly(); } }

        protected override void Awake()
        {
            base.Awake();
            activeAudios = new Dictionary<GameObject, List<AudioInfo>>();
        }

        public static void IAmBeingPlayed(AudioSource _audioSource, GameObject _owner, PlayingAudioType _audioType)
        {
            if (_owner && _audioSource)
            {
                if (!Instance.activeAudios.ContainsKey(_owner))
                { Instance.activeAudios.Add(_owner, new List<AudioInfo>()); }
                AudioInfo info;
                Instance.activeAudios[_owner].Add(info = new AudioInfo(_audioSource, _owner, _audioType));
                if (OnAudioStartedPlaying != null)
                {
                    OnAudioStartedPlaying(info);
                }
                Instance.StartCoroutine(Instance.RemoveAfterPlay(info));
            }
        }

        IEnumerator RemoveAfterPlay(AudioInfo _info)
        {
            // The do-while fires OnAudioPlaying at least once, even for an already finished
            // source. isPlaying is checked only once per second, so removal can trail the real end
            // by up to a second.
            do
            {
                if (OnAudioPlaying != null)
                {
                    OnAudioPlaying(_info);
                }
                yield return new WaitForSeconds(1);
            }
            while (_info.ASource && _info.ASource.isPlaying);
            if (activeAudios.ContainsKey(_info.Owner))
            {
                activeAudios[_info.Owner].Remove(_info);
                if (OnAudioPlayed != null)
                {
                    OnAudioPlayed(_info);
                }
                if (activeAudios[_info.Owner].Count == 0)
                {
                    activeAudios.Remove(_info.Owner);
                }
            }
        }

        public delegate void AudioEventHandler(AudioInfo _info);
    }
}
