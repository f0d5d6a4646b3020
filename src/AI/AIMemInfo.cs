using UnityEngine;

namespace Assets.IntenseTPS.Scripts.AI
{
    /// <summary>
    /// Base for remembered facts. It is valid until marked as timed out, and it is stamped with the
    /// game time at construction.
    /// </summary>
    public abstract class AIMemInfo
    {
        #region Constructors

        /// <summary>
        /// Time.time is read here, so infos take the time of the frame that creates them.
        /// </summary>
        public AIMemInfo()
        {
            UpdateTime = Time.time;
        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// Return if mem info is still valid
        /// </summary>
        public virtual bool IsValid { get { return !TimedOut; } }

        /// <summary>
        /// Returns if times out
        /// </summary>
        public bool TimedOut { get; set; }

        /// <summary>
        /// Time that AI updates its mem info.
        /// </summary>
        public float UpdateTime { get; protected set; }

        #endregion Properties

        #region Public Functions

        /// <summary>
        /// Returns reliability of info. 0 = not reliable 1 = fully reliable
        /// </summary>
        public virtual float Confidence
        {
            get
            {
                // Base infos are always fully reliable. Subclasses override this to report less.
                return 1f;
            }
        }

        /// <summary>
        /// Human readable object.
        /// </summary>
        public override string ToString()
        {
            return GetType().Name;
        }

        #endregion Public Functions
    }
}
