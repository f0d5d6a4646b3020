using Assets.IntenseTPS.Scripts.AI.AIActions;
using Assets.IntenseTPS.Scripts.AI.AIDirectors.Humanoid;
using Assets.IntenseTPS.Scripts.AI.AIGoals;
using Assets.IntenseTPS.Scripts.AI.AISensors;
using Assets.IntenseTPS.Scripts.AI.AISystems;
using Assets.IntenseTPS.Scripts.AI.Other;
using Assets.IntenseTPS.Scripts.AI.ShooterAI;
using Assets.IntenseTPS.Scripts.Common;
using Assets.IntenseTPS.Scripts.Controllers;
using Assets.IntenseTPS.Scripts.Controllers.Humanoid.Cover;
using Assets.IntenseTPS.Scripts.Controllers.Humanoid.Gear.Throwable;
using Assets.IntenseTPS.Scripts.Controllers.Humanoid.Gear.Weapon;
using Assets.IntenseTPS.Scripts.Controllers.Humanoid.Gear.Weapon.RangedWeapons;
using Assets.IntenseTPS.Scripts.Controllers.Humanoid.LimbIK;
using Assets.IntenseTPS.Scripts.Controllers.Humanoid.Locomotion;
using Assets.IntenseTPS.Scripts.Controllers.Humanoid.LookIK;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.AI;

using static Run.Boot;
using static Run.Humanoid;

namespace Run
{
    /// <summary>Enemy agents as the game joins them: an AgentHealth with the faction and an AIMonoShooter whose set assets are filled.</summary>
    public static class Enemies
    {
        /// <summary>Builds the agent and runs the two frames after which its brain has started.</summary>
        public static AIMonoShooter Shooter(Faction faction, IEnumerable<AIGoal> goals, IEnumerable<AIAction> actions,
            IEnumerable<AISensor> sensors = null, IEnumerable<AISystem> systems = null)
        {
            var go = new GameObject("Shooter-" + faction);
            go.SetActive(false);
            go.AddComponent<AgentHealth>().faction = faction;
            var ai = go.AddComponent<AIMonoShooter>();
            Fields.Set(ai, "goalSet", Fields.Set(ScriptableObject.CreateInstance<AIGoalSet>(), "goals", new List<AIGoal>(goals)));
            Fields.Set(ai, "actionSet", Fields.Set(ScriptableObject.CreateInstance<AIActionSet>(), "actions", new List<AIAction>(actions)));
            Fields.Set(ai, "sensorSet", Fields.Set(ScriptableObject.CreateInstance<AISensorSet>(), "sensors", new List<AISensor>(sensors ?? new AISensor[0])));
            Fields.Set(ai, "systemSet", Fields.Set(ScriptableObject.CreateInstance<AISystemSet>(), "systems", new List<AISystem>(systems ?? new AISystem[0])));
            go.SetActive(true);
            Engine.Frames(2);
            return ai;
        }

        public const int EnemyLayer = 11;
        /// <summary>What the soldier's eyes and bullets meet: the world, the player and other agents.</summary>
        public const int SightMask = Humanoid.WorldMask | 1 << Humanoid.PlayerLayer | 1 << EnemyLayer;

        static GameObject soldier;

        /// <summary>
        /// The red soldier prefab, as a level's EnemyGenerator spawns it: the humanoid managers of the player with the
        /// AI's NavMesh order modder, its four directors (a rifle and grenades from ItemPrefabDictionary) and its brain
        /// (sight, hearing, damage and incoming fire, cover and throw positions that last 2 s, a check that no other agent stands on
        /// a position it goes to; target, suspicion and danger systems; relax, kill, check-suspicion and react-to-danger goals), and a
        /// quarter recovery point as the reward for its kill. When calm it idles or patrols the route that a level gives its locomotion
        /// director. Firing from a found cover costs least, then a throw, then firing in the open.
        /// </summary>
        public static GameObject Soldier()
        {
            if (soldier) return soldier;
            GameObject go = new GameObject("Soldier");
            go.transform.SetParent(Boot.Prefabs.transform, false);
            go.layer = EnemyLayer;
            Body(go);
            Child("VisionSensorEye", go.transform.Find("Head"));
            AgentHealth health = go.AddComponent<AgentHealth>();
            health.faction = Faction.Red;
            health.killreward = 0.25f;
            Targetable(go);

            Walker(go);
            CoverManager cover = go.AddComponent<CoverManager>();
            Fields.Set(cover, "smbUpdaterID", "Cover");
            CoverProps coverProps = Fields.Set(new CoverProps(), "coverAnimLayerProps", LayerProps("Cover"));
            Fields.Set(cover, "cvrProps", Fields.Set(coverProps, "capsulePropsOnCover", new CapsuleColliderProps { radiusTarget = 0.3f, heightTarget = 1.2f, centerTarget = new Vector3(0, 0.6f, 0) }));
            Fields.Set(go.AddComponent<LookIKManager>(), "PredefinedLookIKProps", new List<LookIKProps>
            {
                Props<LookIKProps>("Default"), Props<LookIKProps>("Weapon"), Props<LookIKProps>("Weapon Blind Left"), Props<LookIKProps>("Throw")
            });
            Limb(go, LimbIKManager.LimbBodyBone.RightHand, "Weapon Right Hand");
            Limb(go, LimbIKManager.LimbBodyBone.LeftHand, "Weapon Left Hand");

            AIDirectorShooterWeaponManager weapons = go.AddComponent<AIDirectorShooterWeaponManager>();
            Fields.Set(weapons, "smbUpdaterID", "Weapon");
            Fields.Set(weapons, "gunfullID", Gear.FullID(Gear.RifleID));
            WeaponAgentProps weaponProps = Fields.Set(new WeaponAgentProps(), "agentWeaponUserName", "Soldier");
            Fields.Set(weaponProps, "rWeaponProps", Fields.Set(new RangedWeaponAgentProps(), "rayCBulletMask", (LayerMask)(SightMask & ~(1 << EnemyLayer))));
            Fields.Set(weapons, "agentProps", weaponProps);
            weapons.overrideFireSpeed = 120f;
            weapons.characterNameE = "Soldier";
            weapons.characterNameC = "士兵";
            weapons.adaptiveCampaignId = 1;
            weapons.DorpItem = Gear.BulletID;
            weapons.DorpRate = 1f;
            AIDirectorThrowableManager throwables = go.AddComponent<AIDirectorThrowableManager>();
            Fields.Set(throwables, "smbUpdaterID", "Throwable");
            Fields.Set(throwables, "throwableID", Gear.GrenadeID.ToString());
            Fields.Set(throwables, "agentThrowableProps", Fields.Set(new ThrowableAgentProps(), "agentThrowableUserName", "Soldier"));
            go.AddComponent<AIDirectorLocomotion>();
            go.AddComponent<AIDirectorCover>();

            AIMonoShooter ai = go.AddComponent<AIMonoShooter>();
            AISensorVision vision = A<AISensorVision>();
            Fields.Set(vision, "detectablesMainMask", (LayerMask)SightMask);
            Fields.Set(vision, "environmentNAliveBones", (LayerMask)SightMask);
            AISensorCoverFinder covers = Fields.Set(A<AISensorCoverFinder>(), "coverCheckProps", Fields.Set(A<CoverCheckProps>(), "rayMask", (LayerMask)Humanoid.WorldMask));
            Fields.Set(covers, "castMask", (LayerMask)(Humanoid.WorldMask | 1 << Humanoid.PlayerLayer));
            AISensorSlingThrowablePosFinder throwPositions = Fields.Set(A<AISensorSlingThrowablePosFinder>(), "mainCharactersNLevelMask", (LayerMask)SightMask);
            Fields.Set(throwPositions, "infoExpireTime", 2f);
            AISensorPositionValidator validator = Fields.Set(A<AISensorPositionValidator>(), "invalidateMask", (LayerMask)(1 << EnemyLayer));
            Fields.Set(ai, "sensorSet", Set<AISensorSet, AISensor>("sensors", vision, A<AISensorHearing>(), A<AISensorDamageListener>(), A<AISensorEnemyManager>(), A<AISensorWeaponListener>(),
                covers, throwPositions, validator));
            PredictDummyMono dummy = Child("PredictDummy", Boot.Prefabs.transform).AddComponent<PredictDummyMono>();
            dummy.gameObject.AddComponent<SphereCollider>().isTrigger = true;
            Fields.Set(ai, "systemSet", Set<AISystemSet, AISystem>("systems", A<AISystemTargetSelector>(), Fields.Set(A<AISystemSuspicionPredict>(), "dummyPrefab", dummy), A<AISystemDangerChecker>()));
            Fields.Set(ai, "goalSet", Set<AIGoalSet, AIGoal>("goals", A<AIGoalRelax>(), A<AIGoalKillTarget>(), A<AIGoalCheckSuspicion>(), Danger()));
            Fields.Set(ai, "actionSet", Set<AIActionSet, AIAction>("actions", A<AIActionIdle>(), A<AIActionGoTo>(), A<AIActionPullOutWeapon>(), A<AIActionAimSight>(),
                Fields.Set(A<AIActionFire>(), "randCost", new Vector2(9f, 10f)), A<AIActionReloadWeapon>(), A<AIActionGoToAimingSightToPredict>(), A<AIActionGoCheckSuspicion>(),
                A<AIActionUnAim>(), A<AIActionEnterCover>(), A<AIActionExitCover>(), A<AIActionPeekFireFromCover>(), A<AIActionBlindFireFromCover>(), A<AIActionReloadCover>(),
                A<AIActionHideInCover>(), Fields.Set(A<AIActionThrowExplosive>(), "randCost", new Vector2(5f, 6f)), A<AIActionPatrol>(), A<AIActionHolsterWeapon>()));
            return soldier = go;
        }

        static GameObject scout;

        /// <summary>
        /// The red scout prefab: the soldier's body, directors, senses and systems, but no cover: it finds open spots to fire from
        /// and wanders around where it came when calm. It fires from such a spot or while it walks rather than standing in the open.
        /// </summary>
        public static GameObject Scout()
        {
            if (scout) return scout;
            GameObject go = Object.Instantiate(Soldier(), Boot.Prefabs.transform);
            go.name = "Scout";
            AIMonoShooter ai = go.GetComponent<AIMonoShooter>();
            var senses = Fields.Get<List<AISensor>>(Fields.Get(ai, "sensorSet"), "sensors").Where(x => !(x is AISensorCoverFinder)).ToList();
            AISensorFreeToFirePosFinder openSpots = Fields.Set(A<AISensorFreeToFirePosFinder>(), "enemyMainNLevelMask", (LayerMask)(Humanoid.WorldMask | 1 << Humanoid.PlayerLayer));
            senses.AddRange(new AISensor[] { A<AISensorWanderPointGenerator>(), Fields.Set(openSpots, "maxSphereCastDistance", 50f) });
            Fields.Set(ai, "sensorSet", Set<AISensorSet, AISensor>("sensors", senses.ToArray()));
            Fields.Set(ai, "goalSet", Set<AIGoalSet, AIGoal>("goals", A<AIGoalRelax>(), A<AIGoalKillTarget>(), A<AIGoalCheckSuspicion>()));
            Fields.Set(ai, "actionSet", Set<AIActionSet, AIAction>("actions", A<AIActionBetterIdle>(), A<AIActionGoTo>(), A<AIActionWander>(), A<AIActionPullOutWeapon>(), A<AIActionAimSight>(),
                Fields.Set(A<AIActionFire>(), "randCost", new Vector2(9f, 10f)), A<AIActionGoToFiring>(), A<AIActionFireFromFreeToFirePos>(), A<AIActionReloadWeapon>(),
                A<AIActionGoToAimingSightToPredict>(), A<AIActionGoCheckSuspicion>(), A<AIActionUnAim>(), A<AIActionHolsterWeapon>(), Fields.Set(A<AIActionThrowExplosive>(), "randCost", new Vector2(5f, 6f))));
            return scout = go;
        }

        /// <summary>What a humanoid needs to walk where it is sent: its animator layers and capsule, its locomotion and the NavMesh order modder.</summary>
        public static void Walker(GameObject go)
        {
            Fields.Set(go.AddComponent<AnimatorLayerWeightManager>(), "PredefinedAnimLayerProps", new List<AnimLayerProps> { LayerProps("Weapon"), LayerProps("Throw") });
            Fields.Set(go.AddComponent<CapsuleColliderManager>(), "defProps", new CapsuleColliderProps { radiusTarget = 0.3f });
            LocomotionManager locom = go.AddComponent<LocomotionManager>();
            Fields.Set(locom, "smbUpdaterID", "Locomotion");
            Fields.Set(locom, "predefinedProps", new List<LocomotionProps> { Locomotion("Default"), Locomotion("Rifle") });
            go.AddComponent<NavMeshAgent>();
            go.AddComponent<LocomotionManagerOrderModder>();
        }

        /// <summary>What the AI needs of an agent to see and hit it: its body collider as a vision check and a damage receiver on it.</summary>
        public static void Targetable(GameObject agent)
        {
            Collider body = agent.GetComponent<Collider>();
            AgentHealth health = agent.GetComponent<AgentHealth>();
            var check = new AIVisionCheck();
            Fields.Set(check, "collider", body);
            Fields.Set(check, "centerPos", body is BoxCollider box ? box.center : ((CapsuleCollider)body).center);
            health.AiVisionChecks.Add(check);
            agent.AddComponent<DamageReceiver>()._agentHealth = health;
        }

        static T A<T>() where T : ScriptableObject => ScriptableObject.CreateInstance<T>();

        /// <summary>Danger outranks killing while suppressed: the priority falls from 5 to 0.5 as the danger level rises to its maximum.</summary>
        static AIGoalReactToDanger Danger()
        {
            AIGoalReactToDanger goal = A<AIGoalReactToDanger>();
            goal.priorityRange = new Vector2(5f, 0.5f);
            return goal;
        }

        static TSet Set<TSet, T>(string field, params T[] items) where TSet : ScriptableObject => Fields.Set(A<TSet>(), field, new List<T>(items));

        static LocomotionProps Locomotion(string id)
        {
            LocomotionProps props = Props<LocomotionProps>(id);
            Fields.Set(props, "standProps", Height(0, Speed(1.5f), Speed(3.5f)));
            Fields.Set(props, "crouchProps", Height(1, Speed(1f), Speed(2f)));
            return props;
        }

        static LocomotionControlProps Height(int style, LocomotionSpeedProps walk, LocomotionSpeedProps run)
        {
            LocomotionControlProps props = A<LocomotionControlProps>();
            Fields.Set(props, "animatorLocomStyle", style);
            Fields.Set(props, "walk", walk);
            return Fields.Set(props, "run", run);
        }

    }
}
