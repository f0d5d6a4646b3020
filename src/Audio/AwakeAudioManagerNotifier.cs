/*
 * On Start, reports the sibling AudioSource to AudioManager with the serialized type, crediting it
 * to Owner if that is set before Start and otherwise to this object.
 */
using UnityEngine;	
 
namespace Assets.IntenseTPS.Scripts.Audio
{
    public class AwakeAudioManagerNotifier : MonoBehaviour
    {
        [SerializeField]
        PlayingAudioType audioType;

        public GameObject Owner { get; set; }

        void Start()
        {
            AudioSource source = GetComponent<AudioSource>();
            if (source)
            {
                AudioManager.IAmBeingPlayed(source, Owner == null ? gameObject : Owner, audioType);
            }
        }
    }
}
