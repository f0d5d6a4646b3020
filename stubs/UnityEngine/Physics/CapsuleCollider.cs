// Stand-in for the Unity engine, written from this project's callers.
using System;

namespace UnityEngine
{
    /// <summary>A capsule along its transform's up axis.</summary>
    public class CapsuleCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;
        public float height = 2f;

        internal override bool Rounded(out Vector3 a, out Vector3 b, out float r)
        {
            Vector3 s = transform.lossyScale;
            r = radius * MaxAbs(s.x, s.z);
            float half = Mathf.Max(0f, height * Mathf.Abs(s.y) * 0.5f - r);
            // The capsule always lies along the transform's up axis; Unity's CapsuleCollider also
            // has a direction setting that can lay it along x or z.
            Vector3 c = transform.TransformPoint(center), up = transform.rotation * Vector3.up;
            a = c - up * half;
            b = c + up * half;
            return true;
        }

        internal override void GetBounds(out Vector3 min, out Vector3 max)
        {
            Rounded(out Vector3 a, out Vector3 b, out float r);
            min = new Vector3(Mathf.Min(a.x, b.x), Mathf.Min(a.y, b.y), Mathf.Min(a.z, b.z)) - Vector3.one * r;
            max = new Vector3(Mathf.Max(a.x, b.x), Mathf.Max(a.y, b.y), Mathf.Max(a.z, b.z)) + Vector3.one * r;
        }

        internal override Func<Vector3, float> DistanceField()
        {
            Rounded(out Vector3 a, out Vector3 b, out float r);
            return p => Mathf.Max(0f, (p - ClosestOnSegment(p, a, b)).magnitude - r);
        }

        internal override bool Cast(Vector3 origin, Vector3 direction, float inflate, out float distance, out Vector3 normal)
        {
            Rounded(out Vector3 a, out Vector3 b, out float r);
            return CastRounded(origin, direction, a, b, r + inflate, out distance, out normal);
        }
    }
}
