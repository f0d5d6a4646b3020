/*
 * Adds timing data to sensors that are polled: a serialized interval that defaults to 0.1 seconds,
 * plus public timestamps that callers set.
 */
using System;
using UnityEngine;

namespace Assets.IntenseTPS.Scripts.AI.AISensors
{
    public abstract class AISensorPolling : AISensor
    {
        [SerializeField] float updateInterval = 0.1f;
        [NonSerialized] public float LastWorkTime = 0;
        [NonSerialized] public float lastCallTime = 0;

        /// <summary>
        /// Measured from lastCallTime, which nothing here updates. While lastCallTime is still 0,
        /// this equals Time.time.
        /// </summary>
        public float DeltaTime { get { return Time.time - lastCallTime; } }

        public float UpdateInterval { get { return updateInterval; } }

        public virtual bool OnUpdate()
        {
            return false;
        }
    }


}
