/*
 * Movement target for wandering, always at walking speed and without auto-break (the base
 * default).
 */
using Assets.IntenseTPS.Scripts.Controllers.Humanoid.Locomotion;
using UnityEngine;

namespace Assets.IntenseTPS.Scripts.AI.AIMemInfos
{
    public class AIMemInfoWanderPosition : AIMemInfoGoToPosition
    {
        public AIMemInfoWanderPosition(Vector3 _position) : base(_position, LocomSpeedType.Walk)
        {

        }
    }
}
