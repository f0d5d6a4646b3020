/*
 * Sets up and runs the brain of a shooter agent. Awake mutes the agent's health and starts a
 * delayed setup. One frame later, that setup hooks health changes and builds the blackboard,
 * message handler, memory and director list. It then creates the brain and passes it to each
 * director and to the handler. The brain's OnStart waits one more frame, and after that Update
 * ticks the brain only while it has started, the game is not paused and tempClose is off. When
 * health reaches zero, the brain is told, dropped, and the object is scheduled for removal.
 */
using Assets.IntenseTPS.Scripts.AI.AIActions;
using Assets.IntenseTPS.Scripts.AI.AIDirectors.Humanoid;
using Assets.IntenseTPS.Scripts.AI.AISensors;
using Assets.IntenseTPS.Scripts.AI.AISystems;
using Assets.IntenseTPS.Scripts.Common;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.IntenseTPS.Scripts.AI.ShooterAI
{
    public class AIMonoShooter : AIMono
    {
        /// <summary>
        /// Null until the delayed setup has run, and again after death.
        /// </summary>
        public override AIBrain Brain { get { return brain; } }
        public override AIMemory AIMemory { get { return memory; } }

        [SerializeField]
        private AISystemSet systemSet;
        [SerializeField]
        private AISensorSet sensorSet;
        [SerializeField]
        private AIActionSet actionSet;
        [SerializeField]
        private AIGoalSet goalSet;
        [SerializeField]
        private AIBrainProps brainProps;
        [SerializeField]
        private AIShooterMemory memory;

        private AIBrain brain;
        private AgentHealth health;
        private AIBlackboard blackboard;
        public bool tempClose;

        /// <summary>
        /// Health stays muted from here until the delayed setup subscribes to it and unmutes it.
        /// </summary>
        private void Awake()
        {
            health = GetComponent<AgentHealth>();
            if (health)
                health.Muted = true;
            StartCoroutine(InitAIDelayedFrameCount());
        }

        /// <summary>
        /// The first yield defers setup until after the first frame's Start calls.
        /// </summary>
        private IEnumerator InitAIDelayedFrameCount()
        {
            yield return null;

            if (health)
            {
                health.onHealthChanged += OnHealthChanged;
                health.Muted = false;
            }
            blackboard = new AIBlackboard();
            AIMessageHandlerShooter handler = new AIMessageHandlerShooter();

            // Agents without AgentHealth are added to memory as Neutral.
            memory.Init(handler, gameObject, health ? health.faction : Faction.Neutral);
            // A missing director component still adds a null entry to this list. Only the
            // InitAIMono calls below check for it.
            List<IAIDirector> directors = new List<IAIDirector>();
            AIDirectorLocomotion locomDirector = GetComponent<AIDirectorLocomotion>();
            AIDirectorShooterWeaponManager weaponDirector = GetComponent<AIDirectorShooterWeaponManager>();
            AIDirectorCover coverDirector = GetComponent<AIDirectorCover>();
            AIDirectorThrowableManager throwableManager = GetComponent<AIDirectorThrowableManager>();
            directors.Add(locomDirector);
            directors.Add(weaponDirector);
            directors.Add(coverDirector);
            directors.Add(throwableManager);

            brain = new AIBrain(transform, GetDefaultWorldState(), blackboard, directors, memory,
                brainProps, this, sensorSet, systemSet, goalSet, actionSet);

            if (locomDirector)
                locomDirector.InitAIMono(brain);
            if (weaponDirector)
                weaponDirector.InitAIMono(brain);
            if (coverDirector)
                coverDirector.InitAIMono(brain);
            if (throwableManager)
                throwableManager.InitAIMono(brain);

            handler.Init(brain);
            StartCoroutine(BrainOnStart());

        }

        /// <summary>
        /// Deferred by a further frame. The null check covers the brain being cleared by death in
        /// the meantime.
        /// </summary>
        private IEnumerator BrainOnStart()
        {
            yield return null;
            if (brain != null)
                brain.OnStart();
        }

        private void Update()
        {
            if (brain != null && brain.Started && !GameManager.gamePased && !tempClose)
                brain.OnUpdate();
        }

        private void OnDestroy()
        {
            if (health)
                health.onHealthChanged -= OnHealthChanged;
        }

        /// <summary>
        /// Example: a hit that takes health from 10 to -5 counts as death. Any value above 0 is
        /// ignored here.
        /// </summary>
        private void OnHealthChanged(float _health, float _maxHealth)
        {
            if (_health <= 0)
            {
                brain.OnAgentDie();
                // Clearing brain stops Update and makes Brain return null to other components.
                brain = null;

                // Unsubscribing stops later damage events from calling OnAgentDie on a null brain.
                if (health)
                    health.onHealthChanged -= OnHealthChanged;

                // The object's removal delay comes from GameManager.deadAgentDestroyTime.
                gameObject.AddComponent<Common.Destroy>().destroyTime = GameManager.deadAgentDestroyTime;
            }

        }

        /// <summary>
        /// Builds a new world state on every call, so each caller gets its own instance. All agents
        /// start unarmed and without a target, yet with haveAmmo true.
        /// </summary>
        public AIWorldState GetDefaultWorldState()
        {

            AIWorldState defaultWorldState = new AIWorldState();

            defaultWorldState.Add(AIWorldKeys.isIdle, false);
            defaultWorldState.Add(AIWorldKeys.killTarget, false);
            defaultWorldState.Add(AIWorldKeys.isInCover, false);
            // AtPos starts with no position, stored as null.
            defaultWorldState.Add(AIWorldKeys.AtPos, null);
            defaultWorldState.Add(AIWorldKeys.haveWeapon, false);
            defaultWorldState.Add(AIWorldKeys.weaponLoaded, false);
            defaultWorldState.Add(AIWorldKeys.weaponArmed, false);
            defaultWorldState.Add(AIWorldKeys.haveAmmo, true);
            defaultWorldState.Add(AIWorldKeys.aiAimType, AIAimType.NotAiming);
            defaultWorldState.Add(AIWorldKeys.isPathValid, false);
            defaultWorldState.Add(AIWorldKeys.haveTarget, false);
            defaultWorldState.Add(AIWorldKeys.haveCover, false);
            defaultWorldState.Add(AIWorldKeys.isCoverValid, false);
            defaultWorldState.Add(AIWorldKeys.havePredictPos, false);
            defaultWorldState.Add(AIWorldKeys.haveThrowableType, ThrowableType.None);
            defaultWorldState.Add(AIWorldKeys.haveDangerType, AIDangerType.NoDanger);

            return defaultWorldState;
        }
    }

    /// <summary>
    /// Shooter-specific memory type with no members of its own. It is Serializable so that the
    /// memory field above can be set in the inspector.
    /// </summary>
    [Serializable]
    public class AIShooterMemory : Assets.IntenseTPS.Scripts.AI.AIMemory
    {



    }
}
