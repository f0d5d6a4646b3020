/*
 * Bundles one playing audio source with the game object it is credited to and its audio type; the
 * source's transform is read once here, so the source must not be null.
 */
using UnityEngine;	
 
namespace Assets.IntenseTPS.Scripts.Audio
{
    public class AudioInfo
    {
        public AudioSource ASource { get; private set; }
        public Transform ASourceTransform { get; private set; }
        public GameObject Owner { get; private set; }
        public PlayingAudioType AudioType { get; private set; }

        public AudioInfo(AudioSource _audioSource, GameObject _owner, PlayingAudioType _audioType)
        {
            ASource = _audioSource;
            Owner = _owner;
            AudioType = _audioType;
            ASourceTransform = ASource.transform;
        }
    }
}
