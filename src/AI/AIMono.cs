using UnityEngine;

namespace Assets.IntenseTPS.Scripts.AI
{
    /// <summary>
    /// The MonoBehaviour that owns an agent's brain and memory.
    /// </summary>
    public abstract class AIMono : MonoBehaviour
    {
        public abstract AIBrain Brain { get; }

        public abstract AIMemory AIMemory { get; }
    }
}
