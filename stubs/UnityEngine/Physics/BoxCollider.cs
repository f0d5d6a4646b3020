// Stand-in for the Unity engine, written from this project's callers.
using System;

namespace UnityEngine
{
    /// <summary>A box turned with its transform.</summary>
    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;

        internal void Frame(out Vector3 c, out Vector3 ux, out Vector3 uy, out Vector3 uz, out Vector3 half)
        {
            Quaternion q = transform.rotation;
            Vector3 s = transform.lossyScale;
            c = transform.TransformPoint(center);
            ux = q * Vector3.right;
            uy = q * Vector3.up;
            uz = q * Vector3.forward;
            half = new Vector3(Mathf.Abs(size.x * s.x), Mathf.Abs(size.y * s.y), Mathf.Abs(size.z * s.z)) * 0.5f;
        }

        internal override void GetBounds(out Vector3 min, out Vector3 max)
        {
            Frame(out Vector3 c, out Vector3 ux, out Vector3 uy, out Vector3 uz, out Vector3 h);
            Vector3 e = new Vector3(
                Mathf.Abs(ux.x) * h.x + Mathf.Abs(uy.x) * h.y + Mathf.Abs(uz.x) * h.z,
                Mathf.Abs(ux.y) * h.x + Mathf.Abs(uy.y) * h.y + Mathf.Abs(uz.y) * h.z,
                Mathf.Abs(ux.z) * h.x + Mathf.Abs(uy.z) * h.y + Mathf.Abs(uz.z) * h.z);
            min = c - e;
            max = c + e;
        }

        internal override Func<Vector3, float> DistanceField()
        {
            Frame(out Vector3 c, out Vector3 ux, out Vector3 uy, out Vector3 uz, out Vector3 h);
            return point =>
            {
                Vector3 p = point - c;
                float dx = Mathf.Max(0f, Mathf.Abs(Vector3.Dot(p, ux)) - h.x);
                float dy = Mathf.Max(0f, Mathf.Abs(Vector3.Dot(p, uy)) - h.y);
                float dz = Mathf.Max(0f, Mathf.Abs(Vector3.Dot(p, uz)) - h.z);
                return Mathf.Sqrt(dx * dx + dy * dy + dz * dz);
            };
        }

        internal override bool Cast(Vector3 origin, Vector3 direction, float inflate, out float distance, out Vector3 normal)
        {
            Frame(out Vector3 c, out Vector3 ux, out Vector3 uy, out Vector3 uz, out Vector3 h);
            float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
            distance = 0f;
            normal = Vector3.zero;
            // A sphere cast widens the box by its radius on each face and keeps the corners
            // square, so near an edge or corner it can report a hit, or an earlier distance, where
            // Unity's sweep of a round sphere finds none or a later one; the hit point built from
            // it in Physics may then lie off the box.
            if (!Slab(c - origin, direction, ux, h.x + inflate, ref tmin, ref tmax, ref normal)
                || !Slab(c - origin, direction, uy, h.y + inflate, ref tmin, ref tmax, ref normal)
                || !Slab(c - origin, direction, uz, h.z + inflate, ref tmin, ref tmax, ref normal)
                || tmin < 0f) return false;
            distance = tmin;
            return true;
        }

        static bool Slab(Vector3 toCenter, Vector3 direction, Vector3 axis, float half, ref float tmin, ref float tmax, ref Vector3 normal)
        {
            float e = Vector3.Dot(axis, toCenter), f = Vector3.Dot(axis, direction);
            if (Mathf.Abs(f) <= 1e-9f) return Mathf.Abs(e) <= half;
            float t1 = (e - half) / f, t2 = (e + half) / f;
            if (t1 > t2) { float t = t1; t1 = t2; t2 = t; }
            if (t1 > tmin) { tmin = t1; normal = f > 0f ? -axis : axis; }
            if (t2 < tmax) tmax = t2;
            return tmin <= tmax;
        }

        /// <summary>Separating-axis test between two boxes, with a margin.</summary>
        internal static bool Overlap(BoxCollider a, BoxCollider b, float margin)
        {
            a.Frame(out Vector3 ca, out Vector3 ax, out Vector3 ay, out Vector3 az, out Vector3 ha);
            b.Frame(out Vector3 cb, out Vector3 bx, out Vector3 by, out Vector3 bz, out Vector3 hb);
            Vector3[] ua = { ax, ay, az }, ub = { bx, by, bz };
            Vector3 d = cb - ca;
            for (int i = 0; i < 15; i++)
            {
                Vector3 l = i < 3 ? ua[i] : i < 6 ? ub[i - 3] : Vector3.Cross(ua[(i - 6) / 3], ub[(i - 6) % 3]);
                float len = l.magnitude;
                if (len < 1e-6f) continue;
                float ra = Mathf.Abs(Vector3.Dot(ax, l)) * ha.x + Mathf.Abs(Vector3.Dot(ay, l)) * ha.y + Mathf.Abs(Vector3.Dot(az, l)) * ha.z;
                float rb = Mathf.Abs(Vector3.Dot(bx, l)) * hb.x + Mathf.Abs(Vector3.Dot(by, l)) * hb.y + Mathf.Abs(Vector3.Dot(bz, l)) * hb.z;
                if (Mathf.Abs(Vector3.Dot(d, l)) > ra + rb + margin * len) return false;
            }
            return true;
        }
    }
}
