/*
 * Tests the shooter AI at two scales. The first tests spawn the full soldier prefab or load the
 * game's maps, and check sight, hearing, combat and death, level spawns, patrols and the debug
 * dropper in the game's own scenes. The rest build bare shooters with Enemies.Shooter from goals,
 * actions, sensors and systems picked by hand. They set memory and world keys directly, then read
 * the brain's private currentGoal and Plan to test goal choice, cost-based plans, enemy reports
 * passed between friends, danger priority, cover scoring and suspicion prediction. Armed, Player
 * and Sees set the weapon keys, the enemy agent and the visual memory those tests need.
 */
using System;
using System.Linq;
using Assets.IntenseTPS.Scripts.AI;
using Assets.IntenseTPS.Scripts.AI.AIActions;
using Assets.IntenseTPS.Scripts.AI.AIDirectors.Humanoid;
using Assets.IntenseTPS.Scripts.AI.AIGoals;
using Assets.IntenseTPS.Scripts.AI.AIMemInfos;
using Assets.IntenseTPS.Scripts.AI.AISensors;
using Assets.IntenseTPS.Scripts.AI.AISystems;
using Assets.IntenseTPS.Scripts.AI.ShooterAI;
using Assets.IntenseTPS.Scripts.Audio;
using Assets.IntenseTPS.Scripts.Common;
using Assets.IntenseTPS.Scripts.Controllers.Humanoid.Gear.Weapon;
using Assets.IntenseTPS.Scripts.Controllers.Humanoid.Gear.Weapon.RangedWeapons;
using Assets.IntenseTPS.Scripts.Controls;
using Assets.IntenseTPS.Scripts.Inventory;
using Run;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    public class AITests
    {
        /// <summary>The soldier prefab placed as EnemyGenerator places it, facing the player's start.</summary>
        static AIMonoShooter Soldier(Vector3 position, float yaw = 180) =>
            UnityEngine.Object.Instantiate(Enemies.Soldier(), position, Quaternion.Euler(0, yaw, 0)).GetComponent<AIMonoShooter>();


        [Fact]
        public void ASoldierSeesThePlayerShootsHimAndDiesOfThePlayersFire()
        {
            // Player(true) gives the armed player. The soldier stands 15 m down +z.
            AgentHealth player = TestGame.Player(true).GetComponent<AgentHealth>();
            AIMonoShooter soldier = Soldier(new Vector3(0.5f, 0, 15));
            AgentHealth soldierHealth = soldier.GetComponent<AgentHealth>();

            // After 8 s the soldier must be on the kill goal and carrying an explosive throwable,
            // and must have wounded the player without killing him: health 1 to 99.
            Engine.Seconds(8);
            Assert.IsType<AIGoalKillTarget>(Fields.Get(soldier.Brain, "currentGoal"));
            Assert.True(soldier.Brain.WorldState.CompareKey(AIWorldKeys.haveThrowableType, ThrowableType.Explosive));
            Assert.InRange(player.health, 1, 99);

            // Holding Fire1 for 2 s of frames must be enough fire to kill the soldier at 15 m.
            Input.SetKey(DefinedControls.Fire1, true);
            Engine.Seconds(2);
            Input.SetKey(DefinedControls.Fire1, false);
            Assert.True(soldierHealth.IsDead, "soldier's health " + soldierHealth.health);
            Assert.Null(soldier.Brain);
            // The dead soldier must leave a bullet pickup within 1 m of his body.
            Assert.Contains(UnityEngine.Object.FindObjectsOfType<PrefabContainer>(), c => c.InventoryItemId == Gear.BulletID && Vector3.Distance(c.transform.position, soldier.transform.position) < 1);
            // Health is read after the kill, so the wait below shows that nothing hurts the player
            // while the body lingers.
            float health = player.health;
            Engine.Seconds(GameManager.deadAgentDestroyTime);
            // Unity's overloaded == reports a destroyed object as null once deadAgentDestroyTime
            // has passed.
            Assert.True(soldier == null);
            Assert.Equal(health, player.health);
            TestGame.NoErrors();
        }

        [Theory]
        [InlineData(false, true)]
        [InlineData(true, false)]
        public void ASoldierSeesThePlayerOnlyWithoutAWallBetween(bool wall, bool sees)
        {
            AgentHealth player = TestGame.Player().GetComponent<AgentHealth>();
            // The box sits at the origin, 10 m wide and 5 m tall, between the soldier at z 15 and
            // the player moved to z -5.
            if (wall)
                new GameObject("Wall", typeof(BoxCollider)).GetComponent<BoxCollider>().size = new Vector3(10, 5, 1);
            AIMonoShooter soldier = Soldier(new Vector3(0.5f, 0, 15));
            // The player is moved after the soldier spawns, so each row starts the soldier's sight
            // checks with the same geometry.
            player.transform.position = new Vector3(0, 0, -5);

            Engine.Seconds(3);

            Assert.Equal(sees, soldier.Brain.WorldState.CompareKey(AIWorldKeys.haveTarget, true));
            TestGame.NoErrors();
        }

        [Fact]
        public void ASoldierFacingAwayHearsAGunshotGoesToLookAndAttacks()
        {
            AgentHealth player = TestGame.Player().GetComponent<AgentHealth>();
            // Yaw 0 faces +z, away from the player's side, in contrast to the default 180.
            AIMonoShooter soldier = Soldier(new Vector3(0.5f, 0, 15), 0);
            Engine.Seconds(3);
            // Confirms that he has not seen the player before the sound plays.
            Assert.False(soldier.Brain.WorldState.CompareKey(AIWorldKeys.haveTarget, true));

            // A fire clip played and reported to AudioManager as weapon audio from the player's
            // object is the gunshot the soldier must hear.
            AudioSource shot = new GameObject("Shot").AddComponent<AudioSource>();
            shot.clip = Boot.Clip("fire");
            shot.Play();
            AudioManager.IAmBeingPlayed(shot, player.gameObject, PlayingAudioType.Weapon);
            Engine.Seconds(1);
            Assert.IsType<AIGoalCheckSuspicion>(Fields.Get(soldier.Brain, "currentGoal"));
            Assert.Contains(soldier.AIMemory.Items, i => i is AIMemInfoAudioSuspicion);

            Engine.Seconds(10);
            // Going below z 14.5 means he walked at least 0.5 m from his spawn at z 15 toward the
            // player's side.
            Assert.True(soldier.transform.position.z < 14.5f, "soldier at " + soldier.transform.position);
            Assert.True(player.health < 100, "player health " + player.health);
            TestGame.NoErrors();
        }

        [Theory]
        [InlineData(0, false)]
        [InlineData(-40, true)]
        public void TheLevelsGeneratorsSpawnTwoArmedFriendsWhenThePlayerEntersTheirRings(float playerZ, bool spawns)
        {
            TestGame.Player();
            // The map loads after the player is placed. The 1 s wait lets it settle before the
            // player is moved into or away from the generators' rings.
            SceneManager.LoadScene(Boot.MapName);
            Engine.Seconds(1);
            PlayerSlot.Instance.MovePlayer(new Vector3(0, 0, playerZ), Quaternion.identity);

            Engine.Seconds(4);

            // Sorting by name puts the Scout before the Soldier, so indices 0 and 1 are the same
            // in every run.
            AIMonoShooter[] soldiers = UnityEngine.Object.FindObjectsOfType<AIMonoShooter>().OrderBy(s => s.name).ToArray();
            Assert.Equal(spawns ? 2 : 0, soldiers.Length);
            if (spawns)
            {
                Assert.Equal(new[] { "Scout(Clone)", "Soldier(Clone)" }, soldiers.Select(s => s.name));
                Assert.True(Vector3.Distance(Levels.ScoutPosition, soldiers[0].transform.position) < 0.1f, "scout at " + soldiers[0].transform.position);
                Assert.True(Vector3.Distance(Levels.EnemyPosition, soldiers[1].transform.position) < 0.1f, "soldier at " + soldiers[1].transform.position);
                Assert.Equal(2, MainUI.Instance.levelManager.EnemyCount);
                Assert.All(soldiers, s => Assert.True(((RangedWeapon)s.GetComponent<AIDirectorShooterWeaponManager>().CurrentActiveGear).IsPulledOut));
                // The scout's only friend is the soldier's memory, so the two spawns share one
                // faction.
                Assert.Equal(new[] { soldiers[1].AIMemory }, soldiers[0].AIMemory.Friends);
            }
            TestGame.NoErrors();
        }

        [Fact]
        public void CalmGuardsPatrolTheirRouteAndWanderAndTheScoutSleepsWhileThePlayerIsFar()
        {
            TestGame.StartLevel();
            PlayerSlot.Instance.MovePlayer(new Vector3(0, 0, -16), Quaternion.identity);
            Engine.Seconds(4);
            AIMonoShooter[] guards = UnityEngine.Object.FindObjectsOfType<AIMonoShooter>().OrderBy(s => s.name).ToArray();
            // Guards are sorted by name, so index 0 is the scout and index 1 is the soldier.
            AIMonoShooter scout = guards[0], soldier = guards[1];
            // Offsets from EnemyPosition. reached moves on only when the next waypoint is within 1
            // m, so the points must be visited in this order.
            Vector3[] route = { new Vector3(-8, 0, 0), new Vector3(-8, 0, -10), new Vector3(8, 0, -10) };
            int reached = 0;
            for (float t = 0; t < 60 && reached < route.Length; t += Engine.FrameTime)
            {
                Engine.Frame();
                if (Vector3.Distance(soldier.transform.position, Levels.EnemyPosition + route[reached]) < 1) reached++;
            }

            Assert.True(reached == route.Length, "reached " + reached + ", soldier at " + soldier.transform.position);
            // While the player is at z -16, the scout must have moved more than 3 m from where he
            // spawned.
            Assert.True(Vector3.Distance(Levels.ScoutPosition, scout.transform.position) > 3, "scout at " + scout.transform.position);
            PlayerSlot.Instance.MovePlayer(new Vector3(0, 0, 20), Quaternion.identity);
            Engine.Seconds(8);
            // After the player moves to z 20, tempClose must be set on the scout and not on the
            // soldier.
            Assert.True(scout.tempClose);
            Assert.False(soldier.tempClose);
            TestGame.NoErrors();
        }

        [Fact]
        public void TheShooterDropperDropsASoldierWhoseBrainDebuggerShowsHisPlanAndTheWalkerGoesOnOnTheSameKey()
        {
            TestGame.Player();
            SceneManager.LoadScene(Levels.Map2Name);
            Engine.Seconds(1);
            Transform walker = GameObject.Find("Walker").transform;
            Vector3 walkerFrom = walker.position;

            // One tap of t must both drop a soldier and move the walker.
            TestGame.Tap("t");
            Engine.Seconds(3);

            GameObject dropped = GameObject.Find("DebugSoldier(Clone)");
            Assert.True(Vector3.Distance(Levels.DropPosition, dropped.transform.position) < 0.5f, "dropped at " + dropped.transform.position);
            string[] shown = dropped.GetComponentsInChildren<UnityEngine.UI.Text>().Select(t => t.text).ToArray();
            // The text labels under the dropped soldier must show his plan step and his goal.
            Assert.Contains("1 - AIActionIdle", shown);
            Assert.Contains("GoalOrder", shown);
            Assert.True(walker.position.x - walkerFrom.x > 3, "walker at " + walker.position);
            TestGame.NoErrors();
        }

        /// <summary>
        /// Goals, actions, sensors and systems are ScriptableObjects, so they are made with
        /// CreateInstance and not with new.
        /// </summary>
        static T A<T>() where T : ScriptableObject => ScriptableObject.CreateInstance<T>();

        /// <summary>
        /// Makes fresh instances on each call, so no two shooters share a goal object.
        /// </summary>
        static AIGoal[] RelaxThenKill() => new AIGoal[] { A<AIGoalRelax>(), A<AIGoalKillTarget>() };

        /// <summary>What the weapon director sets on start for an agent with a loaded gun.</summary>
        static void Armed(AIBrain brain)
        {
            brain.WorldState.SetKey(AIWorldKeys.haveWeapon, true);
            brain.WorldState.SetKey(AIWorldKeys.weaponLoaded, true);
        }

        static AgentHealth Player()
        {
            var go = new GameObject("Player");
            // At z 10 and in the Blue faction, this agent differs in faction from every Red and
            // Green shooter in these tests.
            go.transform.position = new Vector3(0, 0, 10);
            var health = go.AddComponent<AgentHealth>();
            health.faction = Faction.Blue;
            return health;
        }

        /// <summary>What AISensorVision leaves in memory for an agent in full view.</summary>
        static AIMemInfoVisualStimuliAlive Sees(AIMonoShooter ai, AgentHealth target)
        {
            var seen = new AIMemInfoVisualStimuliAlive(target.gameObject, target);
            seen.Update(100, target.transform.position);
            // The test keeps the returned entry, so it can later remove it from memory as the
            // sensor would.
            ai.AIMemory.Add(seen);
            return seen;
        }

        /// <summary>Runs frames until the brain adopts a new plan for a goal of that type.</summary>
        static RunTimePlanNode[] PlanFor<TGoal>(AIBrain brain, float seconds = 6) where TGoal : AIGoal
        {
            // Compares references. A plan counts only when the brain swaps in a different object
            // during a frame, so a plan already held before the call is ignored. The method
            // returns null if no such plan appears in time.
            for (int i = 0; i < seconds / Engine.FrameTime; i++)
            {
                var old = brain.Plan;
                Engine.Frame();
                if (brain.Plan != old && brain.Plan != null && Fields.Get(brain, "currentGoal") is TGoal)
                    return brain.Plan.ToArray();
            }
            return null;
        }

        static string[] Names(RunTimePlanNode[] plan) => plan.Select(n => n.Action.ToString()).ToArray();

        [Theory]
        [InlineData(4f, 2f, typeof(AIActionGoToFiring))]
        [InlineData(2f, 4f, typeof(AIActionGoTo))]
        public void KillTargetOutranksRelaxAndItsCheapestPlanIsTaken(float goToCost, float goToFiringCost, Type mover)
        {
            TestGame.Fresh();
            // Setting both ends of randCost to one value fixes the action's cost. In the first
            // row, GoToFiring at 2 beats GoTo at 4 and must be the mover; the second row swaps
            // them.
            var goTo = Fields.Set(A<AIActionGoTo>(), "randCost", new Vector2(goToCost, goToCost));
            var goToFiring = Fields.Set(A<AIActionGoToFiring>(), "randCost", new Vector2(goToFiringCost, goToFiringCost));
            AIMonoShooter ai = Enemies.Shooter(Faction.Red, RelaxThenKill(), new AIAction[] { A<AIActionIdle>(), goTo, A<AIActionWander>(),
                A<AIActionPullOutWeapon>(), A<AIActionAimSight>(), goToFiring, A<AIActionFireFromFreeToFirePos>() });
            // A free-to-fire position with full confidence and a clear cast to the current enemy.
            // The chosen mover must carry this entry as its Cache.
            var freePos = new AIMemInfoFreeToFirePosition(new Vector3(3, 0, 3)) { PosConfidence = 1, CastHitsCurEnemy = true };
            ai.AIMemory.Add(freePos);
            Armed(ai.Brain);
            ai.Brain.WorldState.SetKey(AIWorldKeys.haveTarget, true);

            RunTimePlanNode[] plan = PlanFor<AIGoalKillTarget>(ai.Brain);

            // Four steps that end in firing from the free position.
            Assert.Equal(4, plan.Length);
            Assert.Contains(plan, n => n.Action.GetType() == mover && n.Cache == freePos);
            Assert.IsType<AIActionFireFromFreeToFirePos>(plan.Last().Action);
            Assert.Empty(TestGame.Errors);
        }

        // Costs are asked again on every planning pass: idling costs more for a while after an idle.
        [Fact]
        public void ABoredShooterWandersToAGeneratedPointInsteadOfIdlingAgain()
        {
            TestGame.Fresh();
            AIMonoShooter ai = Enemies.Shooter(Faction.Red, RelaxThenKill(), new AIAction[] { A<AIActionIdle>(), A<AIActionGoTo>(), A<AIActionWander>() },
                new AISensor[] { A<AISensorWanderPointGenerator>() });
            // The first Relax plan is a single idle.
            Assert.Equal(new[] { "AIActionIdle" }, Names(PlanFor<AIGoalRelax>(ai.Brain)));

            // The next Relax plan, within 8 s, must walk to a wander point made by the generator
            // sensor and then wander, instead of idling again.
            RunTimePlanNode[] plan = PlanFor<AIGoalRelax>(ai.Brain, 8);

            Assert.Equal(new[] { "AIActionGoTo", "AIActionWander" }, Names(plan));
            Assert.IsType<AIMemInfoWanderPosition>(plan[0].Cache);
            Assert.Empty(TestGame.Errors);
        }

        [Fact]
        public void AnIdleShooterReplansToAttackWhenItsTargetSelectorPicksASeenEnemy()
        {
            TestGame.Fresh();
            AIMonoShooter ai = Enemies.Shooter(Faction.Red, RelaxThenKill(),
                new AIAction[] { A<AIActionIdle>(), A<AIActionPullOutWeapon>(), A<AIActionAimSight>(), A<AIActionFire>() },
                new AISensor[] { A<AISensorEnemyManager>() }, new AISystem[] { A<AISystemTargetSelector>() });
            Armed(ai.Brain);
            Assert.Equal(new[] { "AIActionIdle" }, Names(PlanFor<AIGoalRelax>(ai.Brain)));

            // A visual memory of a Blue agent is all the target selector gets to pick from.
            Sees(ai, Player());

            Assert.Equal(new[] { "AIActionPullOutWeapon", "AIActionAimSight", "AIActionFire" }, Names(PlanFor<AIGoalKillTarget>(ai.Brain)));
            // The target selector, not the test, must have set haveTarget.
            Assert.True(ai.Brain.WorldState.CompareKey(AIWorldKeys.haveTarget, true));
            Assert.Empty(TestGame.Errors);
        }

        [Fact]
        public void AnEnemyFoundReachesAFriendsMemoryButNotAnotherFactions()
        {
            TestGame.Fresh();
            // Only the finder has an enemy-manager sensor, so any enemy in friend's memory must
            // come from him.
            AIMonoShooter finder = Enemies.Shooter(Faction.Red, RelaxThenKill(), new AIAction[] { A<AIActionIdle>() }, new AISensor[] { A<AISensorEnemyManager>() });
            AIMonoShooter friend = Enemies.Shooter(Faction.Red, RelaxThenKill(), new AIAction[] { A<AIActionIdle>() });
            AIMonoShooter other = Enemies.Shooter(Faction.Green, RelaxThenKill(), new AIAction[] { A<AIActionIdle>() });
            AgentHealth player = Player();

            Sees(finder, player);
            Engine.Seconds(2);

            // Single also asserts that friend holds exactly one enemy entry.
            AIMemInfoEnemy told = friend.AIMemory.Items.OfType<AIMemInfoEnemy>().Single();
            Assert.Same(player, told.AgentHealth);
            Assert.True(told.IsPossibleTarget);
            // The Green shooter must receive nothing from the Red finder.
            Assert.Empty(other.AIMemory.Items.OfType<AIMemInfoEnemy>());
            Assert.Empty(TestGame.Errors);
        }

        // The planner walks the goals in order (KillTarget first here) and takes the first one that
        // applies, is not met and has a chain of actions that reaches it.
        [Theory]
        [InlineData(false, false, true, false, "AIGoalRelax")]
        [InlineData(true, true, true, false, "AIGoalRelax")]
        [InlineData(true, false, false, false, "AIGoalRelax")]
        [InlineData(true, false, true, false, "AIGoalKillTarget")]
        [InlineData(true, false, true, true, null)]
        public void PlannerSkipsGoalsThatDoNotApplyAreMetOrCannotBeReached(bool haveTarget, bool killTarget, bool haveWeapon, bool isInCover, string goal)
        {
            TestGame.Fresh();
            AIMonoShooter ai = Enemies.Shooter(Faction.Red, new AIGoal[] { A<AIGoalKillTarget>(), A<AIGoalRelax>() }, new AIAction[] { A<AIActionIdle>(),
                A<AIActionPullOutWeapon>(), A<AIActionAimSight>(), A<AIActionGoToFiring>(), A<AIActionFireFromFreeToFirePos>() });
            ai.AIMemory.Add(new AIMemInfoFreeToFirePosition(new Vector3(3, 0, 3)) { PosConfidence = 1, CastHitsCurEnemy = true });
            AIWorldState world = ai.Brain.WorldState;
            world.SetKey(AIWorldKeys.haveTarget, haveTarget);
            world.SetKey(AIWorldKeys.killTarget, killTarget);
            world.SetKey(AIWorldKeys.haveWeapon, haveWeapon);
            world.SetKey(AIWorldKeys.weaponLoaded, true);
            world.SetKey(AIWorldKeys.isInCover, isInCover);

            Engine.Frame();

            // Rows in order: no target, so KillTarget does not apply; killTarget already true, so
            // it is met; no weapon, so no chain reaches it. All three fall through to Relax. With
            // all keys favourable, KillTarget wins. Once in cover, no goal is chosen at all.
            Assert.Equal(goal, Fields.Get(ai.Brain, "currentGoal")?.GetType().Name);
            // A chosen goal and a non-empty plan must go together.
            Assert.Equal(goal == null, ai.Brain.Plan == null || ai.Brain.Plan.Count == 0);
            // A further second must pass without logged errors.
            Engine.Seconds(1);
            Assert.Empty(TestGame.Errors);
        }

        [Fact]
        public void AFullySuppressedShootersReactToDangerGoalTakesTheEndOfItsPriorityRange()
        {
            TestGame.Fresh();
            AIMonoShooter ai = Enemies.Shooter(Faction.Red, new AIGoal[] { A<AIGoalRelax>(), A<AIGoalReactToDanger>() }, new AIAction[] { A<AIActionIdle>() },
                null, new AISystem[] { A<AISystemDangerChecker>() });
            // Five enemy bullets at (0, 1, 10) flying toward -z with full angle confidence. These
            // are the load the danger checker must read as suppression.
            for (int i = 0; i < 5; i++)
                ai.AIMemory.Add(new AIMemInfoEnemyBullet(new Vector3(0, 1, 10), -Vector3.forward, 0) { AngleConfidence = 1 });

            Engine.Seconds(0.5f);

            Assert.True(ai.Brain.WorldState.CompareKey(AIWorldKeys.haveDangerType, AIDangerType.Supressed));
            AIGoalReactToDanger goal = Fields.Get<System.Collections.Generic.List<AIGoal>>(ai.Brain, "goals").OfType<AIGoalReactToDanger>().Single();
            // At full suppression, Priority must equal the top of priorityRange to 2 decimal
            // places.
            Assert.Equal(goal.priorityRange.y, goal.Priority, 2);
            Assert.Empty(TestGame.Errors);
        }

        // Covers 6 m behind an agent who stands 1.5 m from the enemy; covers 20 m from the enemy with a wall between,
        // 15 m from them and so beyond the agent's 10 m from the enemy. A cover 1 m beside the enemy is never taken.
        [Theory]
        [InlineData(1.5f, -6f, false, true)]
        [InlineData(10f, -10f, true, false)]
        public void TheCoverFinderKeepsCoversAwayFromTheEnemyThatHaveAClearShotAtHim(float enemyZ, float coverZ, bool wall, bool clearShot)
        {
            TestGame.Fresh();
            // Fields.Set returns its target, so calls chain. The finder gets a CoverCheckProps
            // instance and the world mask to cast against.
            AISensorCoverFinder finder = Fields.Set(A<AISensorCoverFinder>(), "coverCheckProps", A<Assets.IntenseTPS.Scripts.Controllers.Humanoid.Cover.CoverCheckProps>());
            Fields.Set(Fields.Set(finder, "castMask", (LayerMask)Humanoid.WorldMask), "tryGenerateSamplePerUpdate", 0);
            AIMonoShooter ai = Enemies.Shooter(Faction.Red, RelaxThenKill(), new AIAction[] { A<AIActionIdle>() },
                new AISensor[] { A<AISensorEnemyManager>(), finder }, new AISystem[] { A<AISystemTargetSelector>() });
            AgentHealth enemy = Player();
            enemy.transform.position = new Vector3(0, 0, enemyZ);
            if (wall)
            {
                var box = new GameObject("Wall", typeof(BoxCollider));
                // A 10 by 2 by 0.4 m box raised 1 m, so it spans x -5 to 5 and y 0 to 2 at z 5,
                // between the enemy at z 10 and the covers at z -10.
                box.GetComponent<BoxCollider>().size = new Vector3(10, 2, 0.4f);
                box.transform.position = new Vector3(0, 1, 5);
            }
            Sees(ai, enemy);
            Engine.Seconds(2);
            Assert.True(ai.Brain.WorldState.CompareKey(AIWorldKeys.haveTarget, true));
            // Three covers at x -2, 0 and 2 on the row coverZ, each facing -z.
            var covers = new[] { -2f, 0f, 2f }.Select(x => new AIMemInfoCoverPosition(new Vector3(x, 0, coverZ), -Vector3.forward, AimType.BLINDUP, true)).ToArray();
            var besideEnemy = new AIMemInfoCoverPosition(new Vector3(1, 0, enemyZ), Vector3.right, AimType.BLINDUP, true);
            foreach (var cover in covers.Append(besideEnemy))
                ai.AIMemory.Add(cover);

            Engine.Seconds(1);

            // Every cover on the row must share the row's expected clear-shot result.
            Assert.All(covers, c => Assert.Equal(clearShot, c.IsValidPosToFireCurTarget));
            Assert.False(besideEnemy.IsValidPosToFireCurTarget);
            Assert.Empty(TestGame.Errors);
        }

        [Fact]
        public void PredictPositionsAroundASuspicionHeldForHalfAMinuteStayWithinTheMaximumRadius()
        {
            TestGame.Fresh();
            // This object serves as the dummy prefab that the suspicion predictor is given.
            var dummy = new GameObject("PredictDummy").AddComponent<Assets.IntenseTPS.Scripts.AI.Other.PredictDummyMono>();
            AIMonoShooter ai = Enemies.Shooter(Faction.Red, RelaxThenKill(), new AIAction[] { A<AIActionIdle>() },
                null, new AISystem[] { Fields.Set(A<AISystemSuspicionPredict>(), "dummyPrefab", dummy) });
            var suspicion = new AIMemInfoLostEnemySuspicion(null);
            // The suspicion exists for 30 s before it enters memory.
            Engine.Seconds(30);

            ai.AIMemory.Add(suspicion);
            Engine.Seconds(8);

            Assert.Equal(3, suspicion.PredictPositions.Count);
            // Each predicted position must lie within 10 m of the suspicion. The extra 0.01
            // absorbs float rounding.
            Assert.All(suspicion.PredictPositions, p => Assert.InRange(Vector3.Distance(p.Position, suspicion.Position), 0, 10.01f));
            Assert.Empty(TestGame.Errors);
        }

        [Fact]
        public void FriendsAreTheLivingAgentsOfTheSameFactionAndLaterOnesJoin()
        {
            TestGame.Fresh();
            var idle = new AIAction[] { A<AIActionIdle>() };
            AIMonoShooter a = Enemies.Shooter(Faction.Red, RelaxThenKill(), idle);
            AIMonoShooter b = Enemies.Shooter(Faction.Red, RelaxThenKill(), idle);
            AIMonoShooter green = Enemies.Shooter(Faction.Green, RelaxThenKill(), idle);
            AIMonoShooter d = Enemies.Shooter(Faction.Red, RelaxThenKill(), idle);

            // Kills b one frame before friends are read.
            b.GetComponent<AgentHealth>().SimpleDamage(1000);
            Engine.Frame();

            // a's only friend must be d: b is dead, the Green shooter is of another faction, and d
            // counts although it spawned after a.
            Assert.Equal(new[] { d.AIMemory }, a.AIMemory.Friends);
            Assert.Equal(new[] { a.AIMemory }, d.AIMemory.Friends);
            Assert.Empty(green.AIMemory.Friends);
            Assert.True(a.AIMemory.IsFriend(d.gameObject));
            Assert.False(a.AIMemory.IsFriend(green.gameObject));
            Assert.Empty(TestGame.Errors);
        }

        [Fact]
        public void AFriendsReportThatTheEnemyDiedDropsItAsTheFriendsTarget()
        {
            TestGame.Fresh();
            AIMonoShooter finder = Enemies.Shooter(Faction.Red, RelaxThenKill(), new AIAction[] { A<AIActionIdle>() },
                new AISensor[] { A<AISensorEnemyManager>() }, new AISystem[] { A<AISystemTargetSelector>() });
            AIMonoShooter friend = Enemies.Shooter(Faction.Red, RelaxThenKill(), new AIAction[] { A<AIActionIdle>() },
                null, new AISystem[] { A<AISystemTargetSelector>() });
            AgentHealth player = Player();
            AIMemInfoVisualStimuliAlive seen = Sees(finder, player);
            Engine.Seconds(2);
            Assert.True(friend.Brain.WorldState.CompareKey(AIWorldKeys.haveTarget, true));

            // The player dies and the finder's sight of him is removed, so the news must reach
            // friend through the finder's enemy entry.
            player.SimpleDamage(1000);
            finder.AIMemory.Remove(seen);
            Engine.Seconds(1);

            Assert.True(friend.AIMemory.Items.OfType<AIMemInfoEnemy>().Single().SeenAsDead);
            Assert.False(friend.Brain.WorldState.CompareKey(AIWorldKeys.haveTarget, true));
            Assert.Empty(TestGame.Errors);
        }
    }
}
