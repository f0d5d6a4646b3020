/*
 * Keeps an agent's health and turns hits into health loss. DealDamage and SimpleDamage both refuse
 * dead or muted agents and scale the damage in TakeDamage. Both then share AfterDamage, which
 * raises onHealthChanged and, on the killing hit, tells the enemy counter and shows the death
 * dialogue. DealDamage alone first raises OnDamageDealed with the damage actually taken and
 * whether it killed. Every change made here also updates lastHealth, so Update sets needUpdate
 * only when health was written from elsewhere.
 */
using System;
using System.Collections.Generic;
using Assets.IntenseTPS.Scripts.Level;
using UnityEngine;

namespace Assets.IntenseTPS.Scripts.Common
{
    /// <summary>
    /// Health and faction of an agent: the player, an AI, a car or an aircraft. Damage is scaled by
    /// GameManager's difficulty: playerDamageMuti for the player, overallDamageMuti for the rest.
    /// Hits return 0 when nothing was hit, 1 for a hit and 2 for the hit that kills.
    /// </summary>
    public class AgentHealth : MonoBehaviour
    {
        public float health = 100;
        public float maxHealth = 100;
        public Faction faction;
        public float killreward;
        public bool reboundDamage;

        [SerializeField]
        private bool player;
        [SerializeField]
        private List<AIVisionCheck> aiVisionChecks = new List<AIVisionCheck>();

        [HideInInspector]
        public EnemyGenerator enemyCounter;
        [HideInInspector]
        public DialogueSequence deadDialogue;

        public event Action<float, float> onHealthChanged;
        public event Action<Vector3, Transform, float, DamageDealType, Vector3, Vector3, float, bool> OnDamageDealed;

        /// <summary>
        /// Health as of the last Update or the last change made by this class; compared with health
        /// in Update.
        /// </summary>
        private float lastHealth;

        public float Health
        {
            get
            {
                return health;
            }
        }

        public float MaxHealth
        {
            get
            {
                return maxHealth;
            }
        }

        public bool IsDead
        {
            get
            {
                return health <= 0;
            }
        }

        public bool Player
        {
            get
            {
                return player;
            }
            set
            {
                player = value;
            }
        }

        /// <summary>
        /// A muted agent takes no damage, e.g. an AI before its brain is built.
        /// </summary>
        public bool Muted { get; set; }

        /// <summary>
        /// When set, TakeDamage scales every hit to zero.
        /// </summary>
        public bool Isgod { get; set; }

        /// <summary>
        /// True for a frame after health was written directly, which raises no event.
        /// </summary>
        public bool needUpdate { get; private set; }

        public List<AIVisionCheck> AiVisionChecks
        {
            get
            {
                return aiVisionChecks;
            }
        }

        private void Awake()
        {
            lastHealth = health;
        }

        private void Update()
        {
            // Example: another script sets health from 100 to 60; the next Update sets needUpdate
            // true, and the one after sets it false.
            needUpdate = health != lastHealth;
            lastHealth = health;
        }

        public int DealDamage(Vector3 _exitPos, Transform _receivedBone, float _damageMultiplier, float _damage, DamageDealType _damageType,
            Vector3 _direction, Vector3 _hitPoint, float _force)
        {
            // Once dead, a hit returns 0, so 2 is reported for the killing hit only once.
            if (IsDead || Muted)
            {
                return 0;
            }

            // The part multiplier applies first, then TakeDamage applies difficulty: 10 damage
            // with multiplier 2 and overallDamageMuti 0.5 gives 10.
            float damage = TakeDamage(_damage * _damageMultiplier, _exitPos);
            OnDamageDealed?.Invoke(_exitPos, _receivedBone, damage, _damageType, _direction, _hitPoint, _force, IsDead);
            return AfterDamage();
        }

        public int SimpleDamage(float _damage)
        {
            if (IsDead || Muted)
            {
                return 0;
            }

            TakeDamage(_damage, transform.position);
            return AfterDamage();
        }

        public void Heal(float _amount, bool _isFood)
        {
            if (IsDead)
            {
                return;
            }

            // Capped at maxHealth: 90 plus 25 with a maximum of 100 gives 100.
            health = Mathf.Min(health + _amount, maxHealth);
            lastHealth = health;
            onHealthChanged?.Invoke(health, maxHealth);
        }

        private float TakeDamage(float _damage, Vector3 _hitFrom)
        {
            // A god agent takes zero, yet the hit still returns 1 and the events still fire.
            float damage = Isgod ? 0 : _damage * (player ? GameManager.playerDamageMuti : GameManager.overallDamageMuti);
            // Floored at zero, so IsDead turns true as soon as the damage covers what is left.
            health = Mathf.Max(health - damage, 0);
            lastHealth = health;
            if (player)
            {
                // MainUI.Hit gets the hit origin and whether the damage was above zero.
                MainUI.Instance.Hit(_hitFrom, damage > 0);
            }
            return damage;
        }

        private int AfterDamage()
        {
            onHealthChanged?.Invoke(health, maxHealth);
            // A hit that leaves health above zero returns 1 and skips the death steps.
            if (!IsDead)
            {
                return 1;
            }

            // The enemy counter and the dialogue are optional and are skipped when unset.
            if (enemyCounter)
            {
                enemyCounter.Enemy(false);
            }
            if (deadDialogue)
            {
                MainUI.Instance.dialogueWindow.ShowLine(deadDialogue);
            }
            return 2;
        }
    }
}
