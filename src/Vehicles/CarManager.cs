/*
 * Arcade car driving: each Move call works out a new forward speed from throttle, brake or
 * coasting, turns the body in proportion to that speed, and writes the velocity straight to the
 * Rigidbody, keeping its vertical part. Awake must run before Move or CurrentSpeed, because both
 * read the cached Rigidbody.
 */
namespace Assets.IntenseTPS.Scripts.Vehicles
{
    using UnityEngine;

    /// <summary>
    /// Drives the car's Rigidbody from steering, throttle and brake, and reports its speed (km/h)
    /// and gear to the CarManagerInputModder on the same object for the HUD.
    /// </summary>
    public class CarManager : MonoBehaviour
    {
        public float topSpeed = 120f;
        public float reverseSpeed = 20f;
        public float acceleration = 8f;
        public float brakeDeceleration = 16f;
        public float rollDeceleration = 2f;
        public float turnSpeed = 60f;
        public int gearCount = 5;
        public GameObject carLights;

        private Rigidbody rb;
        private CarManagerInputModder inputModder;
        private int gear;

        /// <summary>
        /// Speed in km/h.
        /// </summary>
        public float CurrentSpeed
        {
            get
            {
                // Converts m/s to km/h, so 10 m/s reads as 36.
                return rb.velocity.magnitude * 3.6f;
            }
        }

        private void Awake()
        {
            rb = GetComponent<Rigidbody>();
            inputModder = GetComponent<CarManagerInputModder>();
        }

        /// <summary>
        /// steering in -1..1; accel in 0..1 speeds up forward; footbrake in -1..0 brakes, then reverses.
        /// </summary>
        public void Move(float steering, float accel, float footbrake)
        {
            steering = Mathf.Clamp(steering, -1f, 1f);
            accel = Mathf.Clamp01(accel);
            // Negated so braking becomes a positive amount from 0 to 1: a footbrake of -0.5
            // becomes 0.5, and any positive input becomes 0.
            footbrake = -Mathf.Clamp(footbrake, -1f, 0f);
            float dt = Time.deltaTime;

            Vector3 forward = transform.forward;
            float speed = Vector3.Dot(rb.velocity, forward);
            if (accel > 0f)
            {
                speed = Mathf.Min(speed + accel * acceleration * dt, topSpeed / 3.6f);
            }
            else if (footbrake > 0f)
            {
                // Once speed is zero or below, the brake uses acceleration instead and keeps
                // pushing backward into reverse, capped at reverseSpeed.
                float deceleration = speed > 0f ? brakeDeceleration : acceleration;
                speed = Mathf.Max(speed - footbrake * deceleration * dt, -reverseSpeed / 3.6f);
            }
            else
            {
                speed = Mathf.MoveTowards(speed, 0f, rollDeceleration * dt);
            }

            // Turning scales with speed up to a quarter of topSpeed and stays full above that; at
            // 15 km/h with a topSpeed of 120 the factor is 0.5, and in reverse it turns negative,
            // so steering is mirrored.
            float turn = steering * turnSpeed * dt * Mathf.Clamp(speed / (topSpeed / 3.6f) * 4f, -1f, 1f);
            rb.MoveRotation(rb.rotation * Quaternion.Euler(0f, turn, 0f));
            // Rebuilds the horizontal velocity along the turned forward axis, so any sideways
            // drift is dropped on each call.
            rb.velocity = Quaternion.Euler(0f, turn, 0f) * forward * speed + Vector3.up * rb.velocity.y;

            if (inputModder)
            {
                inputModder.ChangeSpeed(CurrentSpeed, topSpeed);
                // Gear 0 is reverse; otherwise the gear is the speed band, so 50 km/h with a
                // topSpeed of 120 and 5 gears gives floor(2.08)+1 = 3, and standing still gives 1.
                int newGear = speed < 0f ? 0 : Mathf.Clamp(Mathf.FloorToInt(speed * 3.6f / topSpeed * gearCount) + 1, 1, gearCount);
                if (newGear != gear)
                {
                    gear = newGear;
                    inputModder.ChangeGear(gear);
                }
            }
        }

        /// <summary>
        /// Turns the headlights on or off.
        /// </summary>
        public void Light()
        {
            if (carLights)
            {
                carLights.SetActive(!carLights.activeSelf);
            }
        }
    }
}
