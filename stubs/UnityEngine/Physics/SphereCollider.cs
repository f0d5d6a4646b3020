// Stand-in for the Unity engine, written from this project's callers.
using System;

namespace UnityEngine
{
    /// <summary>A sphere scaled by the largest axis of its transform's scale.</summary>
    public class SphereCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;

        internal override bool Rounded(out Vector3 a, out Vector3 b, out float r)
        {
            Vector3 s = transform.lossyScale;
            a = b = transform.TransformPoint(center);
            r = radius * MaxAbs(s.x, MaxAbs(s.y, s.z));
            return true;
        }

        internal override void GetBounds(out Vector3 min, out Vector3 max)
        {
            Rounded(out Vector3 c, out _, out float r);
            min = c - Vector3.one * r;
            max = c + Vector3.one * r;
        }

        internal override Func<Vector3, float> DistanceField()
        {
            Rounded(out Vector3 c, out _, out float r);
            return p => Mathf.Max(0f, (p - c).magnitude - r);
        }

        internal override bool Cast(Vector3 origin, Vector3 direction, float inflate, out float distance, out Vector3 normal)
        {
            Rounded(out Vector3 c, out _, out float r);
            return CastRounded(origin, direction, c, c, r + inflate, out distance, out normal);
        }
    }
}
