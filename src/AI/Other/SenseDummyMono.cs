/*
 * Scene component that links an object to its SenseDummyInfo. In Awake it caches the first
 * collider found on the object or its children.
 */
using Assets.IntenseTPS.Scripts.AI.AIMemInfos;
using UnityEngine;

namespace Assets.IntenseTPS.Scripts.AI.Other
{
    public class SenseDummyMono : MonoBehaviour
    {
        public Collider Col { get; private set; }
        public SenseDummyInfo matchingSenseDummyInfo;

        void Awake()
        {
            Col = GetComponentInChildren<Collider>();
        }

    }

}
