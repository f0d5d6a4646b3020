using System.Collections.Generic;
using Assets.IntenseTPS.Scripts.Common;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.IntenseTPS.Scripts.UI
{
    /// <summary>
    /// The map of the current level around the player, turned with the camera, with a tag for each
    /// mission phase the player can take. A world point maps to (point - landMark) on x and z, times
    /// offsetCoefficient.
    /// </summary>
    public class MiniMap : MonoBehaviour
    {
        /// <summary>
        /// Turned with the camera's yaw; its child mapImage moves under it.
        /// </summary>
        public Transform mapRoot;
        public Image mapImage;
        /// <summary>
        /// Cloned under mapImage for each mission tag; its Text child gets the phase name.
        /// </summary>
        public Image missionTagPrefab;

        /// <summary>
        /// The camera whose yaw turns the map.
        /// </summary>
        public Transform Cam { get; set; }

        private Transform landMark;
        private float offsetCoefficient;
        private List<KeyValuePair<Image, Vector3>> missionTags = new List<KeyValuePair<Image, Vector3>>();

        public void MapInitalize(Sprite _mapImage, Transform _landMark, float _offsetCoefficient)
        {
            mapImage.sprite = _mapImage;
            landMark = _landMark;
            offsetCoefficient = _offsetCoefficient;
        }

        public void ClearMissionTags()
        {
            foreach (var missionTag in missionTags)
            {
                if (missionTag.Key)
                {
                    Destroy(missionTag.Key.gameObject);
                }
            }
            missionTags.Clear();
        }

        /// <summary>
        /// Tags the point where the phase of the mission takes place, as the level manager gives it.
        /// </summary>
        public void FuckMissionTag(int _missionIndex, int _phaseCode)
        {
            var levelManager = MainUI.Instance.levelManager;
            if (!levelManager)
            {
                return;
            }

            Mission mission = GenSingleton<GameManager>.Instance.missionsOfThisGame[_missionIndex];
            MissionPhase phase = mission.missionPhases[_phaseCode];
            Vector3 point = levelManager.GetMissionPoint(_missionIndex, _phaseCode, phase.phaseMap);

            Image missionTag = Instantiate(missionTagPrefab, mapImage.transform);
            missionTag.sprite = mission.missionIcon;
            Text tagText = missionTag.GetComponentInChildren<Text>();
            if (tagText)
            {
                tagText.text = phase.phaseName;
            }
            missionTag.gameObject.SetActive(true);
            missionTags.Add(new KeyValuePair<Image, Vector3>(missionTag, point));
        }

        private void LateUpdate()
        {
            if (!landMark)
            {
                return;
            }

            foreach (var missionTag in missionTags)
            {
                missionTag.Key.transform.localPosition = ToMap(missionTag.Value);
            }

            if (PlayerSlot.playerTransform)
            {
                mapImage.transform.localPosition = -ToMap(PlayerSlot.playerTransform.position);
            }

            if (Cam)
            {
                mapRoot.localEulerAngles = new Vector3(0, 0, Cam.eulerAngles.y);
            }
        }

        private Vector3 ToMap(Vector3 _worldPoint)
        {
            Vector3 d = _worldPoint - landMark.position;
            return new Vector3(d.x, d.z, 0) * offsetCoefficient;
        }
    }
}
