// Stand-in for the Unity engine, written from this project's callers.
using System.Linq;

namespace UnityEngine.AI
{
    public enum NavMeshPathStatus { PathComplete, PathPartial, PathInvalid }

    /// <summary>An agent that walks a straight path to its destination at its speed.</summary>
    public class NavMeshAgent : Behaviour
    {
        const float TurnSpeed = 120f;

        public float speed = 3.5f;
        public float acceleration = 8f;
        public float radius = 0.5f;
        public bool isStopped;
        public bool updatePosition = true;
        public bool updateRotation = true;

        bool m_hasPath;
        Vector3 m_destination;
        Vector3 m_position;

        internal override void OnCreated() { m_position = transform.position; }

        public bool hasPath => m_hasPath;
        public bool pathPending => false;
        /// <summary>
        /// Always PathComplete, even for a target the agent can't reach, where Unity would report a
        /// partial or invalid path.
        /// </summary>
        public NavMeshPathStatus pathStatus => NavMeshPathStatus.PathComplete;
        public Vector3 pathEndPosition => m_hasPath ? m_destination : m_position;
        public float remainingDistance => m_hasPath ? (m_destination - m_position).magnitude : 0f;

        public Vector3 nextPosition
        {
            get => updatePosition ? transform.position : m_position;
            set
            {
                m_position = value;
                if (updatePosition) transform.position = value;
            }
        }

        public bool SetDestination(Vector3 target)
        {
            m_destination = target;
            m_hasPath = true;
            return true;
        }

        public void ResetPath() { m_hasPath = false; }

        /// <summary>Called by the engine each frame after Update.</summary>
        internal static void UpdateAll(float dt)
        {
            foreach (var agent in Object.Live.OfType<NavMeshAgent>().ToList())
                if (!agent.IsDestroyed && agent.isActiveAndEnabled) agent.Step(dt);
        }

        void Step(float dt)
        {
            if (updatePosition) m_position = transform.position;
            if (!m_hasPath || isStopped) return;
            Vector3 toGo = m_destination - m_position;
            float distance = toGo.magnitude;
            if (distance < 1e-5f) return;
            Vector3 dir = toGo / distance;
            // The agent moves at full speed from the first frame, ignoring acceleration, unlike
            // Unity's agent, which speeds up and slows down before the target.
            m_position += dir * Mathf.Min(speed * dt, distance);
            if (updatePosition) transform.position = m_position;
            Vector3 flat = new Vector3(dir.x, 0f, dir.z);
            if (updateRotation && flat.magnitude > 1e-5f)
                transform.rotation = Quaternion.RotateTowards(transform.rotation, Quaternion.LookRotation(flat), TurnSpeed * dt);
        }
    }
}
