/*
 * Wraps a remembered audio stimulus as a suspicion whose position follows that audio info. A heard
 * sound is merged with a sensed enemy when the enemy's last visual position lies close enough to
 * it.
 */
using Assets.IntenseTPS.Scripts.AI.AISensors;
using Assets.IntenseTPS.Scripts.Audio;
using UnityEngine;

namespace Assets.IntenseTPS.Scripts.AI.AIMemInfos
{
    /// <summary>
    /// An audio suspicion characteristic
    /// </summary>
    public class AIMemInfoAudioSuspicion : AIMemInfoSuspicion
    {

        public override Vector3 Position
        {
            get
            {
                // Without matching audio the suspicion falls back to the world origin.
                if (MatchingAudioInfo == null)
                    return Vector3.zero;

                return MatchingAudioInfo.Position;
            }
        }

        public AIMemInfoAudio MatchingAudioInfo { get; private set; }

        public AIMemInfoAudioSuspicion(AIMemInfoAudio _audioInfoMatching)
        {
            MatchingAudioInfo = _audioInfoMatching;
        }

        public override string ToString()
        {
            return string.Format("Audio Suspicion / Type:{0}", MatchingAudioInfo != null ? MatchingAudioInfo.AudioType : 0);
        }

        public override bool MatchingWithEnemy(AIMemInfoEnemy _enemyInfo, AISensorEnemyManager _manager)
        {
            // Strict less-than, so an enemy exactly at MixAudioWithSuspicionAtDistance does not
            // match; e.g. with a threshold of 5, a distance of 4.9 matches.
            return Vector3.Distance(_enemyInfo.LastVisualPosition, Position) < _manager.MixAudioWithSuspicionAtDistance;
        }
    }
}
