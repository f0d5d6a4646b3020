/*
 * Scene component that holds a reference to an AIMemInfoPredictPosition linked to it.
 */
using Assets.IntenseTPS.Scripts.AI.AIMemInfos;
using UnityEngine;

namespace Assets.IntenseTPS.Scripts.AI.Other
{
    public class PredictDummyMono : MonoBehaviour
    {

        public AIMemInfoPredictPosition matchingPredictPos;
    }
}
