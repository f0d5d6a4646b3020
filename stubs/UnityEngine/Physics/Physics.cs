// Stand-in for the Unity engine, written from this project's callers.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum QueryTriggerInteraction { UseGlobal, Ignore, Collide }

    /// <summary>Scene queries against enabled colliders on active objects, and the fixed step of the bodies.</summary>
    public static class Physics
    {
        internal const int DefaultRaycastLayers = ~(1 << 2);
        internal const int AllLayers = ~0;
        const float Infinity = float.PositiveInfinity;
        const float ContactMargin = 0.01f;

        public static Vector3 gravity = new Vector3(0f, -9.81f, 0f);

        static Dictionary<(Collider, Collider), bool> contacts = new Dictionary<(Collider, Collider), bool>();

        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => Nearest(origin, direction, 0f, maxDistance, layerMask, queryTriggerInteraction, out _);

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => Nearest(origin, direction, 0f, maxDistance, layerMask, queryTriggerInteraction, out hitInfo);

        public static bool Raycast(Ray ray, float maxDistance = Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => Nearest(ray.origin, ray.direction, 0f, maxDistance, layerMask, queryTriggerInteraction, out _);

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => Nearest(ray.origin, ray.direction, 0f, maxDistance, layerMask, queryTriggerInteraction, out hitInfo);

        /// <summary>Every collider on the ray, one hit each, not sorted (as in Unity).</summary>
        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance = Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => Hits(origin, direction, 0f, maxDistance, layerMask, queryTriggerInteraction).ToArray();

        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance = Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => Hits(ray.origin, ray.direction, 0f, maxDistance, layerMask, queryTriggerInteraction).ToArray();

        public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => Nearest(start, end - start, 0f, (end - start).magnitude, layerMask, queryTriggerInteraction, out hitInfo);

        public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => Nearest(origin, direction, radius, maxDistance, layerMask, queryTriggerInteraction, out hitInfo);

        public static bool SphereCast(Ray ray, float radius, out RaycastHit hitInfo, float maxDistance = Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => Nearest(ray.origin, ray.direction, radius, maxDistance, layerMask, queryTriggerInteraction, out hitInfo);

        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = AllLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => Overlap(position, position, radius, layerMask, queryTriggerInteraction);

        public static Collider[] OverlapCapsule(Vector3 point0, Vector3 point1, float radius, int layerMask = AllLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => Overlap(point0, point1, radius, layerMask, queryTriggerInteraction);

        static Collider[] Overlap(Vector3 a, Vector3 b, float radius, int layerMask, QueryTriggerInteraction query)
        {
            Vector3 min = new Vector3(Mathf.Min(a.x, b.x), Mathf.Min(a.y, b.y), Mathf.Min(a.z, b.z)) - Vector3.one * radius;
            Vector3 max = new Vector3(Mathf.Max(a.x, b.x), Mathf.Max(a.y, b.y), Mathf.Max(a.z, b.z)) + Vector3.one * radius;
            return Candidates(layerMask, query).Where(c =>
            {
                c.GetBounds(out Vector3 cmin, out Vector3 cmax);
                return Meet(min, max, cmin, cmax) && c.SegmentDistance(a, b) <= radius;
            }).ToArray();
        }

        static bool Meet(Vector3 amin, Vector3 amax, Vector3 bmin, Vector3 bmax)
            => amin.x <= bmax.x && bmin.x <= amax.x && amin.y <= bmax.y && bmin.y <= amax.y && amin.z <= bmax.z && bmin.z <= amax.z;

        /// <summary>
        /// UseGlobal is treated like Collide here, since only Ignore drops triggers; Unity reads
        /// Physics.queriesHitTriggers for UseGlobal, which is true by default, and this stub has no
        /// such setting.
        /// </summary>
        static IEnumerable<Collider> Candidates(int layerMask, QueryTriggerInteraction query)
            => Collider.All.ToArray().Where(c => c.Active && (layerMask & (1 << c.gameObject.layer)) != 0
                && !(c.isTrigger && query == QueryTriggerInteraction.Ignore));

        static IEnumerable<RaycastHit> Hits(Vector3 origin, Vector3 direction, float radius, float maxDistance, int layerMask, QueryTriggerInteraction query)
        {
            if (direction.magnitude < 1e-9f) yield break;
            Vector3 dir = direction.normalized;
            foreach (var c in Candidates(layerMask, query))
            {
                if (!c.Cast(origin, dir, radius, out float distance, out Vector3 normal) || distance > maxDistance) continue;
                yield return new RaycastHit { point = origin + dir * distance - normal * radius, normal = normal, distance = distance, collider = c };
            }
        }

        static bool Nearest(Vector3 origin, Vector3 direction, float radius, float maxDistance, int layerMask, QueryTriggerInteraction query, out RaycastHit hitInfo)
        {
            hitInfo = default;
            bool found = false;
            foreach (var hit in Hits(origin, direction, radius, maxDistance, layerMask, query))
            {
                if (found && hit.distance >= hitInfo.distance) continue;
                hitInfo = hit;
                found = true;
            }
            return found;
        }

        /// <summary>One fixed step: moves the bodies, pushes each solid collider of a moving body out of the solid colliders
        /// it overlaps (by bounds) removing the velocity into them, then sends the contact messages.</summary>
        internal static void Simulate(float dt)
        {
            var colliders = Collider.All.Where(c => c.Active).ToList();
            var bodies = Object.Live.OfType<Rigidbody>().Where(b => b.gameObject.activeInHierarchy).ToList();
            foreach (var body in bodies) body.Step(dt);

            int n = colliders.Count;
            var mins = new Vector3[n];
            var maxs = new Vector3[n];
            var bodyOf = new Rigidbody[n];
            var owners = new Dictionary<Collider, Rigidbody>();
            for (int i = 0; i < n; i++)
            {
                colliders[i].GetBounds(out mins[i], out maxs[i]);
                owners[colliders[i]] = bodyOf[i] = colliders[i].Body;
            }
            for (int i = 0; i < n; i++)
            {
                Rigidbody body = bodyOf[i];
                if (body is null || body.isKinematic || colliders[i].isTrigger) continue;
                for (int j = 0; j < n; j++)
                {
                    Rigidbody other = bodyOf[j];
                    // The push-out normal is the world axis with the least bounds overlap, so a
                    // body on a sloped or rotated box is pushed straight along x, y or z, not
                    // along the surface normal that Unity's solver would use.
                    if (colliders[j].isTrigger || other == body || !BoundsOverlap(mins[i], maxs[i], mins[j], maxs[j], out Vector3 normal, out float depth)
                        || Related(colliders[j], body) || Related(colliders[i], other)) continue;
                    // Two dynamic bodies split the depth evenly whatever their masses, while
                    // Unity's solver shares the correction according to mass.
                    if (other && !other.isKinematic) depth *= 0.5f;
                    body.transform.position += normal * depth;
                    float into = Vector3.Dot(body.velocity, normal);
                    // Only the velocity into the contact is removed, with no bounce and no
                    // friction, so a body keeps its full sliding speed, whereas Unity's default
                    // physics material applies friction.
                    if (into < 0f) body.velocity -= normal * into;
                    for (int k = 0; k < n; k++)
                        if (bodyOf[k] == body) colliders[k].GetBounds(out mins[k], out maxs[k]);
                }
            }

            var now = new Dictionary<(Collider, Collider), bool>();
            Vector3 margin = Vector3.one * ContactMargin;
            for (int i = 0; i < n; i++)
                for (int j = i + 1; j < n; j++)
                {
                    Rigidbody ra = bodyOf[i], rb = bodyOf[j];
                    if (ra is null && rb is null || ra == rb || !Meet(mins[i] - margin, maxs[i] + margin, mins[j], maxs[j])) continue;
                    Collider a = colliders[i], b = colliders[j];
                    bool trigger = a.isTrigger || b.isTrigger;
                    if (!trigger && !(ra && !ra.isKinematic) && !(rb && !rb.isKinematic)) continue;
                    if (Related(a, rb) || Related(b, ra)) continue;
                    if (Touch(a, b, trigger ? 0f : ContactMargin)) now[(a, b)] = trigger;
                }

            var before = contacts;
            contacts = now;
            foreach (var pair in now)
            {
                string kind = before.TryGetValue(pair.Key, out bool was) && was == pair.Value ? "Stay" : "Enter";
                Send(pair.Key.Item1, pair.Key.Item2, pair.Value, kind, owners);
            }
            foreach (var pair in before)
                if (!now.ContainsKey(pair.Key) && pair.Key.Item1.Active && pair.Key.Item2.Active)
                    Send(pair.Key.Item1, pair.Key.Item2, pair.Value, "Exit", owners);
        }

        static void Send(Collider a, Collider b, bool trigger, string kind, Dictionary<Collider, Rigidbody> owners)
        {
            Message(a, b, trigger, kind, owners);
            Message(b, a, trigger, kind, owners);
        }

        static void Message(Collider self, Collider other, bool trigger, string kind, Dictionary<Collider, Rigidbody> owners)
        {
            string method = (trigger ? "OnTrigger" : "OnCollision") + kind;
            object arg = trigger ? other : new Collision(other);
            Messages.Call(self.gameObject, method, arg);
            owners.TryGetValue(self, out Rigidbody body);
            if (body && body.gameObject != self.gameObject) Messages.Call(body.gameObject, method, arg);
        }

        /// <summary>A body does not meet the colliders inside its own hierarchy.</summary>
        static bool Related(Collider c, Rigidbody body)
        {
            // A collider below the body's transform is counted as the body's own even when it sits
            // under a Rigidbody of its own, so such a nested body never touches its ancestor's
            // colliders; in Unity a child with its own Rigidbody does collide with its parent's
            // colliders.
            if (!body) return false;
            for (Transform t = c.transform; t; t = t.parent)
                if (t == body.transform) return true;
            return false;
        }

        static bool Touch(Collider a, Collider b, float margin)
        {
            if (a.Rounded(out Vector3 p, out Vector3 q, out float r)) return b.SegmentDistance(p, q) <= r + margin;
            if (b.Rounded(out p, out q, out r)) return a.SegmentDistance(p, q) <= r + margin;
            return BoxCollider.Overlap((BoxCollider)a, (BoxCollider)b, margin);
        }

        static bool BoundsOverlap(Vector3 amin, Vector3 amax, Vector3 bmin, Vector3 bmax, out Vector3 normal, out float depth)
        {
            normal = Vector3.zero;
            depth = float.PositiveInfinity;
            return Axis(amin.x, amax.x, bmin.x, bmax.x, Vector3.right, ref normal, ref depth)
                && Axis(amin.y, amax.y, bmin.y, bmax.y, Vector3.up, ref normal, ref depth)
                && Axis(amin.z, amax.z, bmin.z, bmax.z, Vector3.forward, ref normal, ref depth);
        }

        static bool Axis(float amin, float amax, float bmin, float bmax, Vector3 axis, ref Vector3 normal, ref float depth)
        {
            float down = amax - bmin, up = bmax - amin;
            if (down <= 0f || up <= 0f) return false;
            if (Mathf.Min(down, up) < depth)
            {
                depth = Mathf.Min(down, up);
                normal = down < up ? -axis : axis;
            }
            return true;
        }
    }
}
