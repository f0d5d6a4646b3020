/*
 * Serialized asset holding a list of sensors, exposed to callers only as a read-only view over
 * that list.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Assets.IntenseTPS.Scripts.AI.AISystems;
using UnityEngine;

namespace Assets.IntenseTPS.Scripts.AI.AISensors
{
    public class AISensorSet : ScriptableSetAI
    {
        [SerializeField]
        private List<AISensor> sensors;


        public ReadOnlyCollection<AISensor> Sensors => sensors.AsReadOnly();
    }
}
