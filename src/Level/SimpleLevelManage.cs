/*
 * Holds scene references for water, a temporary camera, the player, a level time, minimap data and
 * a dialogue window; it has no methods.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.Water;

namespace Assets.IntenseTPS.Scripts.Level
{
    public class SimpleLevelManage : MonoBehaviour
    {
        public Water water;
        public GameObject tempCam;
        public int TimeForLevel = 10;

        public Transform Player;

        [Header("***MiniMap***")]
        public Sprite mapImage;
        public Transform landMark;
        public float offsetCoefficient;

        private DialogueWindow Lm;
    }
}
