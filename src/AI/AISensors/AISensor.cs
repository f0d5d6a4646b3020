/*
 * Base class for brain sensors, kept as ScriptableObject assets. OnAIStart stores the brain for
 * subclasses to use, and the other hooks do nothing unless a subclass overrides them.
 */
using UnityEngine;

namespace Assets.IntenseTPS.Scripts.AI.AISensors
{
    public abstract class AISensor : ScriptableObject
    {
        protected AIBrain ai;

        public virtual void OnAIStart(AIBrain ai)
        {
            this.ai = ai;
        }

        public virtual void OnAILateStart(AIBrain ai)
        {


        }

        /// <summary>
        /// Gives the concrete subclass name, not the base class name.
        /// </summary>
        public override string ToString()
        {
            return this.GetType().Name;
        }

        public virtual void OnAgentDead()
        {

        }
    }
}
