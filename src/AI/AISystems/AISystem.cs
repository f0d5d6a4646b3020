/*
 * Base asset for AI systems: OnAIStart stores the brain, and OnUpdate reports whether a replan or
 * a goal re-evaluation is needed. The update interval is configurable, and LastUpdateTime and
 * DeltaTime are left for the caller to maintain.
 */
using UnityEngine;


namespace Assets.IntenseTPS.Scripts.AI.AISystems
{
	public abstract class AISystem : ScriptableObject
	{
        [Tooltip("Update interval of this system, this should be low enough to catch world-memory changes")]
        [SerializeField]
        private float updateInterval = 0.2f;

        protected AIBrain ai;

        /// <summary>
        /// Not serialized, so runtime timing is not saved into the asset.
        /// </summary>
        [System.NonSerialized]
        public float LastUpdateTime;
        [System.NonSerialized]
        public float DeltaTime;

        public float UpdateInterval { get { return updateInterval; } }

        public virtual void OnAIStart(AIBrain ai)
        {
            this.ai = ai;
        }

        public virtual void OnAgentDead() { }

        public abstract void OnUpdate(out bool needToReplan, out bool needToReevaluateGoals);

        public override string ToString()
        {
            return GetType().Name;
        }
    }
}
