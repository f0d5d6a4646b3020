// Stand-in for the Unity engine, written from this project's callers.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>Base of the collider shapes; queries and contacts use the shape placed by its transform.</summary>
    public abstract class Collider : Component
    {
        internal static readonly List<Collider> All = new List<Collider>();

        public bool enabled = true;
        public bool isTrigger;

        /// <summary>World bounds of the shape; empty when the collider is disabled or its object inactive.</summary>
        public Bounds bounds
        {
            get
            {
                if (!Active) return new Bounds(Vector3.zero, Vector3.zero);
                GetBounds(out Vector3 min, out Vector3 max);
                return new Bounds((min + max) * 0.5f, max - min);
            }
        }

        public Vector3 ClosestPointOnBounds(Vector3 position)
        {
            GetBounds(out Vector3 min, out Vector3 max);
            return new Vector3(Mathf.Clamp(position.x, min.x, max.x), Mathf.Clamp(position.y, min.y, max.y), Mathf.Clamp(position.z, min.z, max.z));
        }

        internal override void OnCreated() { All.Add(this); }

        internal override void OnRemoved() { All.Remove(this); }

        internal bool Active => !IsDestroyed && enabled && gameObject.activeInHierarchy;

        internal Rigidbody Body => GetComponentInParent<Rigidbody>(true);

        /// <summary>World axis-aligned bounds of the shape.</summary>
        internal abstract void GetBounds(out Vector3 min, out Vector3 max);

        /// <summary>Distance from a point to the shape (0 inside), with the shape's placement read once.</summary>
        internal abstract Func<Vector3, float> DistanceField();

        /// <summary>First entry of a ray (unit direction) into the shape grown by inflate; a ray starting inside misses.</summary>
        internal abstract bool Cast(Vector3 origin, Vector3 direction, float inflate, out float distance, out Vector3 normal);

        /// <summary>The shape as a segment with a radius, for spheres and capsules.</summary>
        internal virtual bool Rounded(out Vector3 a, out Vector3 b, out float radius)
        {
            a = b = Vector3.zero;
            radius = 0f;
            return false;
        }

        /// <summary>Distance from a segment to the shape (the distance is convex along the segment).</summary>
        internal float SegmentDistance(Vector3 a, Vector3 b)
        {
            Func<Vector3, float> distance = DistanceField();
            float lo = 0f, hi = 1f;
            for (int i = 0; i < 40 && a != b; i++)
            {
                float m1 = lo + (hi - lo) / 3f, m2 = hi - (hi - lo) / 3f;
                if (distance(a + (b - a) * m1) > distance(a + (b - a) * m2)) lo = m1;
                else hi = m2;
            }
            return distance(a + (b - a) * ((lo + hi) * 0.5f));
        }

        internal static float MaxAbs(float x, float y) => Mathf.Max(Mathf.Abs(x), Mathf.Abs(y));

        internal static Vector3 ClosestOnSegment(Vector3 p, Vector3 a, Vector3 b)
        {
            Vector3 ab = b - a;
            float len2 = Vector3.Dot(ab, ab);
            if (len2 < 1e-12f) return a;
            return a + ab * Mathf.Clamp01(Vector3.Dot(p - a, ab) / len2);
        }

        /// <summary>Ray against a segment with a radius (a sphere when the ends meet).</summary>
        internal static bool CastRounded(Vector3 o, Vector3 d, Vector3 a, Vector3 b, float r, out float distance, out Vector3 normal)
        {
            distance = float.PositiveInfinity;
            normal = Vector3.zero;
            if ((o - ClosestOnSegment(o, a, b)).magnitude <= r) return false;
            CastSphere(o, d, a, r, ref distance, ref normal);
            CastSphere(o, d, b, r, ref distance, ref normal);
            Vector3 ab = b - a;
            float len = ab.magnitude;
            if (len > 1e-6f)
            {
                Vector3 axis = ab / len, oa = o - a;
                Vector3 dp = d - axis * Vector3.Dot(d, axis), op = oa - axis * Vector3.Dot(oa, axis);
                float qa = Vector3.Dot(dp, dp), qb = 2f * Vector3.Dot(op, dp), qc = Vector3.Dot(op, op) - r * r;
                float disc = qb * qb - 4f * qa * qc;
                if (qa > 1e-12f && disc >= 0f)
                {
                    float t = (-qb - Mathf.Sqrt(disc)) / (2f * qa);
                    Vector3 p = o + d * t;
                    float h = Vector3.Dot(p - a, axis);
                    if (t >= 0f && t < distance && h >= 0f && h <= len)
                    {
                        distance = t;
                        normal = (p - (a + axis * h)).normalized;
                    }
                }
            }
            return !float.IsPositiveInfinity(distance);
        }

        static void CastSphere(Vector3 o, Vector3 d, Vector3 c, float r, ref float distance, ref Vector3 normal)
        {
            Vector3 oc = o - c;
            float b = Vector3.Dot(oc, d), disc = b * b - (Vector3.Dot(oc, oc) - r * r);
            if (disc < 0f) return;
            float t = -b - Mathf.Sqrt(disc);
            if (t < 0f || t >= distance) return;
            distance = t;
            normal = (o + d * t - c).normalized;
        }
    }
}
