/*
 * Editor-only test helper. While flyingBullets is on, it sends simulated shots to the agent's
 * weapon listener sensor, at most once per bulletInterval seconds. The sensor is found once, in
 * Start, from the brain's sensor list. Without a match, Update sends nothing.
 */
using Assets.IntenseTPS.Scripts.AI.AISensors;
using Assets.IntenseTPS.Scripts.Common;
using UnityEngine;

namespace Assets.IntenseTPS.Scripts.AI.Debugging
{
    public class FunctionalDebugger : MonoBehaviour
    {
        public bool flyingBullets;
        public float bulletInterval = 0.2f;
        float lastBulletSendTime;

        AIMono _aimono;
        AISensorWeaponListener weaponListenerSensor;

        private void Awake()
        {
            if (!Application.isEditor)
                Destroy(this);
        }

        void Start()
        {
            _aimono = GetComponent<AIMono>();

            if (_aimono)
            {
                // Keeps the last sensor whose exact type is AISensorWeaponListener. Subclasses of
                // that type do not match.
                foreach (var item in _aimono.Brain.Sensors)
                {
                    if (item.GetType() == typeof(AISensorWeaponListener))
                    {
                        weaponListenerSensor = item as AISensorWeaponListener;
                    }
                }
            }

        }

        void Update()
        {
            // The strict greater-than means that with the default 0.2 interval, a shot goes out
            // only after more than 0.2 seconds have passed.
            if (flyingBullets && weaponListenerSensor && Time.time - lastBulletSendTime > bulletInterval)
            {
                lastBulletSendTime = Time.time;
                // The shot starts one unit in front of the agent and points back at its position,
                // so dir equals -transform.forward.
                Vector3 from = transform.position + transform.forward;
                Vector3 dir = (-from + transform.position).normalized;
                weaponListenerSensor.OnFire(from, dir);
            }
        }


    }
}
