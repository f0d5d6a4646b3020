using UnityEngine;

namespace Assets.IntenseTPS.Scripts.Other
{
    public static class ExtensionsUnity
    {
        /// <summary>
        /// Critically damped rotation toward target over the shorter arc. derivative keeps the
        /// rate between calls, as the velocity of Vector3.SmoothDamp does.
        /// </summary>
        public static Quaternion QuaternionSmoothDamp(Quaternion current, Quaternion target, ref Quaternion derivative, float smoothTime, float deltaTime)
        {
            if (deltaTime <= 0f)
            {
                return current;
            }

            float sign = Quaternion.Dot(current, target) > 0f ? 1f : -1f;
            float x = Mathf.SmoothDamp(current.x, target.x * sign, ref derivative.x, smoothTime, Mathf.Infinity, deltaTime);
            float y = Mathf.SmoothDamp(current.y, target.y * sign, ref derivative.y, smoothTime, Mathf.Infinity, deltaTime);
            float z = Mathf.SmoothDamp(current.z, target.z * sign, ref derivative.z, smoothTime, Mathf.Infinity, deltaTime);
            float w = Mathf.SmoothDamp(current.w, target.w * sign, ref derivative.w, smoothTime, Mathf.Infinity, deltaTime);

            float length = Mathf.Sqrt(x * x + y * y + z * z + w * w);
            x /= length;
            y /= length;
            z /= length;
            w /= length;

            // Keeps the rate tangent to the unit sphere, so it does not grow the length.
            float along = derivative.x * x + derivative.y * y + derivative.z * z + derivative.w * w;
            derivative.x -= along * x;
            derivative.y -= along * y;
            derivative.z -= along * z;
            derivative.w -= along * w;

            return new Quaternion(x, y, z, w);
        }

        /// <summary>
        /// The centre of the bounds of the object's colliders, or its position when it has none.
        /// </summary>
        public static Vector3 GetVisibleCenterPos(this GameObject _go)
        {
            Collider[] colliders = _go.GetComponentsInChildren<Collider>();
            if (colliders.Length == 0)
            {
                return _go.transform.position;
            }

            Bounds bounds = colliders[0].bounds;
            for (int i = 1; i < colliders.Length; i++)
            {
                bounds.Encapsulate(colliders[i].bounds);
            }
            return bounds.center;
        }

        public static void ResetTransformLocal(this Transform _transform)
        {
            _transform.localPosition = Vector3.zero;
            _transform.localRotation = Quaternion.identity;
            _transform.localScale = Vector3.one;
        }
    }
}
