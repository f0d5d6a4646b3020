/*
 * Runs whole fights between the armed player and one soldier prefab on simulated frames, and
 * checks three behaviours from start to finish: taking cover behind a low wall and firing from it,
 * walking toward the place where a lost player was last seen, and throwing a grenade whose blast
 * hurts the player. Fight builds each scene. Until steps frames until a condition holds or time
 * runs out. State turns the soldier's goal, plan, world keys and logged errors into the message of
 * each failed assertion. Every test ends with TestGame.NoErrors, so an error logged during the
 * fight fails it.
 */
using System;
using System.Linq;
using Assets.IntenseTPS.Scripts.AI.AIMemInfos;
using Assets.IntenseTPS.Scripts.AI.Other;
using Assets.IntenseTPS.Scripts.AI.ShooterAI;
using Assets.IntenseTPS.Scripts.Common;
using Assets.IntenseTPS.Scripts.Controllers.Humanoid.Cover;
using Assets.IntenseTPS.Scripts.Controllers.Humanoid.Gear.Throwable.SlingThrowables;
using Assets.IntenseTPS.Scripts.Controllers.Humanoid.Gear.Weapon;
using Assets.IntenseTPS.Scripts.Controls;
using Assets.IntenseTPS.Scripts.Inventory;
using Run;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class AICombatTests
    {
        /// <summary>The armed player as AITests spawns him, a soldier facing him 15 m away and, if asked, a low wall 5 m in front of the soldier, off the player's line of fire; the soldier comes after the given seconds.</summary>
        static (AgentHealth player, AIMonoShooter soldier) Fight(bool wall = true, float soldierAfter = 0)
        {
            TestGame.Player(true);
            Engine.Seconds(soldierAfter);
            // Centre x -4 and width 6 put the wall from x -7 to -1, and its 0.4 m depth puts it
            // from z 9.8 to 10.2. The soldier at x 0.5 stands past its +x end.
            if (wall)
                Wall(new Vector3(-4, 0.5f, 10), new Vector3(6, 1, 0.4f));
            AIMonoShooter soldier = UnityEngine.Object.Instantiate(Enemies.Soldier(), new Vector3(0.5f, 0, 15), Quaternion.Euler(0, 180, 0)).GetComponent<AIMonoShooter>();
            return (PlayerSlot.playerTransform.GetComponent<AgentHealth>(), soldier);
        }

        static void Wall(Vector3 center, Vector3 size)
        {
            var wall = new GameObject("Wall", typeof(BoxCollider));
            wall.GetComponent<BoxCollider>().size = size;
            wall.transform.position = center;
        }

        /// <summary>
        /// Returns whether done holds, so a caller can pass it to Assert.True and add State as the
        /// message.
        /// </summary>
        static bool Until(Func<bool> done, float seconds)
        {
            // Checks done before each frame and stops after `seconds` of FrameTime steps. The last
            // done() call after the loop lets a condition met on the final frame still count.
            for (float t = 0; t < seconds && !done(); t += Engine.FrameTime)
                Engine.Frame();
            return done();
        }

        /// <summary>
        /// A null Brain is reported as a dead soldier. Plan can be null, so an empty array stands
        /// in for it in the join.
        /// </summary>
        static string State(AIMonoShooter s) => s.Brain == null ? "dead" : $"t={Time.time:F1} pos={s.transform.position} goal={Fields.Get(s.Brain, "currentGoal")} plan={string.Join(",", s.Brain.Plan?.Select(n => n.Action.ToString()) ?? new string[0])} " +
            string.Join(" ", s.Brain.WorldState.conditions.Select(c => c.Key + "=" + c.Value)) + "\n" + string.Join("\n----\n", TestGame.Errors.Distinct());


        [Fact]
        public void ASoldierWhoSeesThePlayerTakesCoverBehindALowWallAndFiresFromIt()
        {
            var (player, soldier) = Fight();
            CoverManager cover = soldier.GetComponent<CoverManager>();
            Vector3 coverAt = Vector3.zero;
            cover.CoverEvents.OnCoverEnter += (at, normal, left) => coverAt = at;
            int shotsFromCover = 0;
            // A shot counts only if cover is active when OnFire is raised, so shots fired on the
            // way to the wall do not end the wait.
            soldier.GetComponent<WeaponManager>().WeaponEvents.OnFire += (from, dir) => shotsFromCover += cover.IsCoverActive ? 1 : 0;

            Assert.True(Until(() => shotsFromCover > 0, 30), State(soldier));

            // The wall's far face is at z 10.2 and its ends are at x -7 and -1. The window allows
            // up to 0.8 m off that face and 0.3 m past either end.
            Assert.True(coverAt.z > 10.2f && coverAt.z < 11f && coverAt.x > -7.3f && coverAt.x < -0.7f, "cover at " + coverAt);
            Assert.True(Vector3.Distance(coverAt, soldier.transform.position) < 0.6f, "soldier at " + soldier.transform.position);
            TestGame.NoErrors();
        }

        [Fact]
        public void ASoldierWhoLostThePlayerGoesToLookWhereHeWas()
        {
            var (player, soldier) = Fight(false);
            // Raised health keeps the player alive under fire while the soldier closes in.
            player.health = player.maxHealth = 1000;
            // Waits until the soldier has marked the player as a possible target, so the move
            // below loses an enemy he had seen.
            Assert.True(Until(() => soldier.Brain != null && soldier.AIMemory.Items.OfType<AIMemInfoEnemy>().Any(e => e.IsPossibleTarget), 10), State(soldier));
            Vector3 lostAt = player.transform.position;
            float distance = Vector3.Distance(soldier.transform.position, lostAt);
            PlayerSlot.Instance.MovePlayer(new Vector3(0, 0, -45), Quaternion.identity);

            Assert.True(Until(() => UnityEngine.Object.FindObjectOfType<PredictDummyMono>(), 20), State(soldier));
            // The soldier must close at least 5 m of his gap to lostAt. For example, with 15 m
            // between them he must get within 10 m.
            Assert.True(Until(() => Vector3.Distance(soldier.transform.position, lostAt) < distance - 5, 20), State(soldier));
            TestGame.NoErrors();
        }

        [Fact]
        public void ASoldierWithNoCoverThrowsAGrenadeWhereThePlayerStandsAndItsBlastHurtsHim()
        {
            // No wall means there is no cover. The soldier arrives 5 s after the player.
            var (player, soldier) = Fight(false, 5);
            // Sturdy enough to outlive the soldier's rifle until his throw's cooldown has run out.
            player.health = player.maxHealth = 1000;
            float blast = 0;
            player.OnDamageDealed += (from, bone, damage, type, dir, point, force, dead) => { if (type == DamageDealType.Explosion) blast += damage; };
            PlayerSlot.Instance.MovePlayer(new Vector3(0, 0, -20), Quaternion.identity);
            Assert.True(Until(() => soldier.Brain != null && soldier.AIMemory.Items.OfType<AIMemInfoEnemy>().Any(e => e.IsPossibleTarget), 10), State(soldier));
            // The first move lets the soldier target the player. The second shifts the player 20 m
            // sideways, so the landing check below measures against his new spot.
            PlayerSlot.Instance.MovePlayer(new Vector3(-20, 0, -20), Quaternion.identity);

            FragGrenade grenade = null;
            // IsThrownClone leaves out grenades that were not thrown. The assignment inside the
            // lambda keeps the grenade that was found.
            Assert.True(Until(() => grenade = UnityEngine.Object.FindObjectsOfType<FragGrenade>().FirstOrDefault(g => g.IsThrownClone), 60), State(soldier));
            Vector3 landed = grenade.transform.position;
            // Records the grenade's position each frame until Unity's null check reports it
            // destroyed, so landed ends as its last position.
            Assert.True(Until(() => { if (grenade) landed = grenade.transform.position; return !grenade; }, 10));
            Assert.True(Vector3.Distance(landed, player.transform.position) < 3, "landed at " + landed);
            Assert.True(blast > 0);
            TestGame.NoErrors();
        }
    }
}
