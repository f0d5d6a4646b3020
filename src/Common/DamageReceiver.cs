using UnityEngine;

namespace Assets.IntenseTPS.Scripts.Common
{
    /// <summary>
    /// Sits on a hit collider of an agent and hands the hits it takes to the agent's health, scaled
    /// by this part's multiplier (e.g. a head).
    /// </summary>
    public class DamageReceiver : MonoBehaviour
    {
        public AgentHealth _agentHealth;
        public float damageMultiplier = 1;

        public int DealDamage(Vector3 _exitPos, float _damage, float _damageToArmour, DamageDealType _damageType, Vector3 _direction,
            Vector3 _hitPoint, float _force)
        {
            return _agentHealth.DealDamage(_exitPos, transform, damageMultiplier, _damage, _damageType, _direction, _hitPoint, _force);
        }
    }
}
