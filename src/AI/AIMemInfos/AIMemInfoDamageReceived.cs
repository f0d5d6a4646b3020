/*
 * Record of one hit taken by the agent: the bone struck, the damage and force, the damage type,
 * the shot direction, the hit point, whether the agent died, and ExitPos, which damage suspicions
 * use as their position. Only the constructor sets these values.
 */
using Assets.IntenseTPS.Scripts.Common;
using UnityEngine;

namespace Assets.IntenseTPS.Scripts.AI.AIMemInfos
{
    public class AIMemInfoDamageReceived : AIMemInfo
    {
        public Transform ReceivedBone { get; private set; }
        public float Damage { get; private set; }
        public DamageDealType DamageType { get; private set; }
        public Vector3 Direction { get; private set; }
        public Vector3 ExitPos { get; private set; }
        public Vector3 HitPoint { get; private set; }
        public float Force { get; private set; }
        public bool IsDeadAfter { get; private set; }
        /// <summary>
        /// Argument order differs from property order, with the exit position coming first.
        /// </summary>
        public AIMemInfoDamageReceived(Vector3 _exitPos, Transform _receivedBone, float _damage, DamageDealType _damageType, Vector3 _direction, Vector3 _hitPoint, float _force, bool _isDeadAfter)
        {
            ExitPos = _exitPos;
            ReceivedBone = _receivedBone;
            Damage = _damage;
            DamageType = _damageType;
            Direction = _direction;
            HitPoint = _hitPoint;
            Force = _force;
            IsDeadAfter = _isDeadAfter;
        }
    }
}
