/*
 * Asset settings for a limb IK chain, exposed read-only: an identifier plus separate enable and
 * disable damp times, all 0.1 by default, for the position, rotation and hint weights.
 */
using UnityEngine;

namespace Assets.IntenseTPS.Scripts.Controllers.Humanoid.LimbIK
{
    public sealed class LimbIKProps : LayeredManagerPropsScriptableObject
    {
        [SerializeField]
        private string iD;
        /// <summary>
        /// Only getters are exposed, so these values change only through the serialized fields of
        /// the asset.
        /// </summary>
        public string ID
        {
            get { return iD; }
        }

        [SerializeField]
        private float posEnableDampTime = 0.1f;
        public float PosEnableDampTime
        {
            get { return posEnableDampTime; }
        }

        [SerializeField]
        private float posDisableDampTime = 0.1f;
        public float PosDisableDampTime
        {
            get { return posDisableDampTime; }
        }

        [SerializeField]
        private float rotEnableDampTime = 0.1f;
        public float RotEnableDampTime
        {
            get { return rotEnableDampTime; }
        }

        [SerializeField]
        private float rotDisableDampTime = 0.1f;
        public float RotDisableDampTime
        {
            get { return rotDisableDampTime; }
        }

        [SerializeField]
        private float hintEnableDampTime = 0.1f;
        public float HintEnableDampTime
        {
            get { return hintEnableDampTime; }
        }

        [SerializeField]
        private float hintDisableDampTime = 0.1f;
        public float HintDisableDampTime
        {
            get { return hintDisableDampTime; }
        }
    }
}
