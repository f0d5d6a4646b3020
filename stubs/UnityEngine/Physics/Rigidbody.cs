// Stand-in for the Unity engine, written from this project's callers.
namespace UnityEngine
{
    public enum ForceMode { Force = 0, Acceleration = 5, Impulse = 1, VelocityChange = 2 }

    public enum RigidbodyInterpolation { None, Interpolate, Extrapolate }

    public enum CollisionDetectionMode { Discrete, Continuous, ContinuousDynamic, ContinuousSpeculative }

    /// <summary>A body moved by Physics.Simulate: gravity, drag, forces and velocity; no spin.</summary>
    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public float mass = 1f;
        public float drag;
        public bool useGravity = true;
        public bool isKinematic;
        /// <summary>
        /// Stored only; Step neither interpolates nor guards against tunnelling, unlike Unity,
        /// where these set smoothing and continuous collision checks.
        /// </summary>
        public RigidbodyInterpolation interpolation;
        public CollisionDetectionMode collisionDetectionMode;

        Vector3 acceleration, velocityChange;
        bool moving, turning;
        Vector3 movePosition;
        Quaternion moveRotation;

        public Vector3 position
        {
            get => transform.position;
            // Moves the transform at once here; Unity moves the transform only after the next
            // physics step.
            set => transform.position = value;
        }

        public Quaternion rotation
        {
            get => transform.rotation;
            set => transform.rotation = value;
        }

        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            switch (mode)
            {
                case ForceMode.Force: acceleration += force / mass; break;
                case ForceMode.Acceleration: acceleration += force; break;
                case ForceMode.Impulse: velocityChange += force / mass; break;
                case ForceMode.VelocityChange: velocityChange += force; break;
            }
        }

        /// <summary>Pushes away from the explosion (its centre lowered by upwardsModifier), fading to nothing at the radius.</summary>
        public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius, float upwardsModifier = 0f, ForceMode mode = ForceMode.Force)
        {
            Vector3 point = transform.position;
            float nearest = float.PositiveInfinity;
            foreach (var c in GetComponentsInChildren<Collider>())
            {
                if (!c.Active || c.Body != this) continue;
                Vector3 p = c.ClosestPointOnBounds(explosionPosition);
                float d = (p - explosionPosition).magnitude;
                if (d < nearest) { nearest = d; point = p; }
            }
            float distance = (point - explosionPosition).magnitude;
            if (explosionRadius > 0f && distance > explosionRadius) return;
            Vector3 dir = point - (explosionPosition - Vector3.up * upwardsModifier);
            if (dir.magnitude < 1e-6f) dir = Vector3.up;
            float scale = explosionRadius > 0f ? 1f - distance / explosionRadius : 1f;
            // Linear push only: Unity applies this force at the point, which can also spin the
            // body; this stub adds no torque.
            AddForce(dir.normalized * explosionForce * scale, mode);
        }

        public void MovePosition(Vector3 position)
        {
            moving = true;
            movePosition = position;
        }

        public void MoveRotation(Quaternion rot)
        {
            turning = true;
            moveRotation = rot;
        }

        internal void Step(float dt)
        {
            if (moving) transform.position = movePosition;
            if (turning) transform.rotation = moveRotation;
            moving = turning = false;
            if (!isKinematic)
            {
                velocity += velocityChange + acceleration * dt;
                if (useGravity) velocity += Physics.gravity * dt;
                velocity *= Mathf.Clamp01(1f - drag * dt);
                transform.position += velocity * dt;
            }
            acceleration = velocityChange = Vector3.zero;
        }
    }
}
