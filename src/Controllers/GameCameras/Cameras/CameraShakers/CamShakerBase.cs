using UnityEngine;

namespace Assets.IntenseTPS.Scripts.Controllers.GameCameras.Cameras.CameraShakers
{
    /// <summary>
    /// One camera shake, shared as an asset: the camera adds its rotation on top of its own view for
    /// Duration seconds, fading out linearly.
    /// </summary>
    [CreateAssetMenu(fileName = "New cam shaker", menuName = "Cameras/Cam Shaker", order = 1)]
    public class CamShakerBase : ScriptableObject
    {
        [SerializeField] private float duration = 0.2f;
        /// <summary>
        /// Largest euler angles of the shake, in degrees, per axis.
        /// </summary>
        [SerializeField] private Vector3 rotationAmount = new Vector3(1f, 1f, 0);
        /// <summary>
        /// Oscillations per second.
        /// </summary>
        [SerializeField] private float frequency = 20f;

        public float Duration => duration;

        /// <summary>
        /// The shake's euler angles _time seconds after it started; zero once Duration has passed.
        /// </summary>
        public virtual Vector3 GetRotation(float _time)
        {
            if (_time >= duration)
            {
                return Vector3.zero;
            }

            float fade = 1 - _time / duration;
            float phase = _time * frequency * 2 * Mathf.PI;
            return new Vector3(rotationAmount.x * Mathf.Sin(phase), rotationAmount.y * Mathf.Cos(phase),
                rotationAmount.z * Mathf.Sin(phase * 0.5f)) * fade;
        }
    }
}
