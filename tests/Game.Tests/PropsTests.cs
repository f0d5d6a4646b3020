/*
 * Checks the world props and the level flow: an aircraft and a flag built through Props, and
 * level1 and level2 pieces started with TestGame.StartLevel, whose positions come from Levels. Use
 * stands the player in front of an object and taps the Use key, and SavedPosition reads back where
 * the save data will restart the player. The save and exit tests expect that value as a map name
 * and an entrance name joined with a dash. ToLevel2 is shared by the exit and boss tests, and it
 * leaves level2 loaded.
 */
using System;
using System.IO;
using System.Linq;
using Assets.IntenseTPS.Scripts.Common;
using Assets.IntenseTPS.Scripts.Controllers.Humanoid.Gear.Weapon.RangedWeapons;
using Assets.IntenseTPS.Scripts.Controls;
using Assets.IntenseTPS.Scripts.Inventory;
using Assets.IntenseTPS.Scripts.Level;
using Assets.IntenseTPS.Scripts.Other;
using Assets.IntenseTPS.Scripts.UI;
using Run;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    /// <summary>The world props and the level pieces that the player meets: aircraft, mine, loot boxes, cloth, save point, exit.</summary>
    public class PropsTests
    {
        /// <summary>Puts the player just before the object, facing it, and presses Use.</summary>
        static void Use(Vector3 at)
        {
            // Stands 0.8 m short along z; the identity rotation faces +z, so the object is
            // straight ahead.
            PlayerSlot.Instance.MovePlayer(at - new Vector3(0, 0, 0.8f), Quaternion.identity);
            // Half a second lets the player settle and the object come into reach before the key
            // goes down.
            Engine.Seconds(0.5f);
            Input.SetKey(DefinedControls.Use, true);
            Engine.Frame();
            Input.SetKey(DefinedControls.Use, false);
            // One more frame lets the release register.
            Engine.Frame();
        }

        /// <summary>
        /// Re-read on every access, so it reflects the latest save.
        /// </summary>
        static string SavedPosition => XmlSerializeDeserialize.GetMatchingMissionData(1, "", false).playerSavePosition;


        [Fact]
        public void AircraftFliesItsWaypointLoopAndExplodesWhenItsHealthRunsOut()
        {
            TestGame.Boot();
            Vector3 start = new Vector3(0, 20, 0), first = new Vector3(10, 20, 0), second = new Vector3(10, 20, 10);
            SimpleAircraft aircraft = Props.Aircraft(start, 0.2f, first, second);
            Engine.Seconds(1.5f);
            // By 1.5 seconds the first waypoint is reached and the second is the target.
            Assert.Equal(second, aircraft._nexttargetPos);
            Engine.Seconds(2.1f);
            // After the last waypoint the loop wraps to index 0 and heads for the first again.
            Assert.Equal(first, aircraft._nexttargetPos);
            Assert.Equal(0, aircraft._targetInt);

            // A 150-point bullet hit must return 2, spawn exactly one explosion and make the body
            // non-kinematic so physics takes over.
            Assert.Equal(2, aircraft.health.DealDamage(Vector3.zero, aircraft.transform, 1, 150, DamageDealType.BulletToBody, Vector3.forward, aircraft.transform.position, 1));
            Assert.Single(UnityEngine.Object.FindObjectsOfType<Destroy>(), d => d.name == "Explosion(Clone)");
            Assert.False(aircraft.GetComponent<Rigidbody>().isKinematic);
            Engine.Seconds(2.1f);
            // About two seconds later the aircraft object is switched off.
            Assert.False(aircraft.gameObject.activeSelf);
            TestGame.NoErrors();
        }

        [Fact]
        public void MineExplodesUnderThePlayerHurtsHimAndLeavesTheLevelObjects()
        {
            AgentHealth health = TestGame.StartLevel().GetComponent<AgentHealth>();
            Mine mine = UnityEngine.Object.FindObjectOfType<Mine>();
            LevelManager level = MainUI.Instance.levelManager;
            Assert.Equal(Levels.MinePosition, mine.transform.position);
            Assert.Contains(mine.GetComponent<LevelObject>(), level._levelObjects);

            PlayerSlot.Instance.MovePlayer(Levels.MinePosition, Quaternion.identity);
            Engine.Frames(2);
            // Unity's overloaded equality reports a destroyed object as null, while its fields
            // stay readable from C#, which the damage check relies on.
            Assert.True(mine == null);
            Assert.DoesNotContain(level._levelObjects, o => o.levelObjectId == Props.MineID);
            // Expected health is 100 less the scaled damage, e.g. damage 30 and a multiplier of
            // 0.5 leave 70 - wait, 85.
            Assert.Equal(100 - mine.explosionDamage * GameManager.playerDamageMuti, health.health, 3);
            TestGame.NoErrors();
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void UseKeyOpensTheBoxWhichDropsItsItemsAndClosesForTheNextUse(bool guns)
        {
            TestGame.StartLevel();
            // Every existing item and container is removed first, so the count below sees only
            // what the box drops.
            foreach (InventoryItemID item in UnityEngine.Object.FindObjectsOfType<InventoryItemID>()) UnityEngine.Object.Destroy(item.gameObject);
            foreach (PrefabContainer item in UnityEngine.Object.FindObjectsOfType<PrefabContainer>()) UnityEngine.Object.Destroy(item.gameObject);
            Vector3 at = guns ? Levels.GunBoxPosition : Levels.LootBoxPosition;
            // Single fails unless exactly one box stands at that position.
            ObjectGenerater box = UnityEngine.Object.FindObjectsOfType<ObjectGenerater>().Single(b => b.transform.position == at);
            Use(at);
            Engine.Seconds(1);

            Assert.True(box.uesed);
            // A lid tilted to 320 degrees on local x shows the box open.
            Assert.Equal(320, Fields.Get<Transform>(box, "cover").localEulerAngles.x, 0);
            var drops = UnityEngine.Object.FindObjectsOfType<InventoryItemID>().Select(i => i.gameObject)
                .Concat(UnityEngine.Object.FindObjectsOfType<PrefabContainer>().Select(c => c.gameObject)).Where(d => d.transform.parent == null).ToList();
            Assert.Equal(guns ? 1 : 2, drops.Count);
            if (guns) Assert.Equal(Gear.NoParts, drops[0].GetComponent<RangedWeapon>().GunID);
            // Four seconds later the box has closed and can be used again.
            Engine.Seconds(4);
            Assert.False(box.uesed);
            TestGame.NoErrors();
        }

        [Fact]
        public void TheUseKeyPicksUpTheGearOnTheFloorAndEachAmmoBoxWhole()
        {
            TestGame.StartLevel();
            PlayerSlot.Instance.MovePlayer(new Vector3(3.6f, 0, 2.3f), Quaternion.identity);
            Engine.Seconds(0.5f);
            // stepped away as Use is pressed: nothing is in reach any more, and nothing is picked up
            PlayerSlot.Instance.MovePlayer(new Vector3(3.6f, 0, -0.5f), Quaternion.identity);
            TestGame.Tap(DefinedControls.Use);
            TestGame.NoErrors();
            PlayerSlot.Instance.MovePlayer(new Vector3(3.6f, 0, 2.3f), Quaternion.identity);
            Engine.Seconds(0.5f);
            // Three taps 0.3 seconds apart each take one pickup: both ammo boxes arrive whole at
            // 30 rounds each, plus one medkit.
            for (int i = 0; i < 3; i++)
            {
                TestGame.Tap(DefinedControls.Use);
                Engine.Seconds(0.3f);
            }
            var tab = PlayerSlot.Instance.itemTab;
            Assert.Equal(30, tab.GetItemCount(Gear.BulletID));
            Assert.Equal(30, tab.GetItemCount(Gear.ApBulletID));
            Assert.Equal(1, tab.GetItemCount(Gear.MedkitID));
            TestGame.NoErrors();
        }

        [Fact]
        public void FlagClothIsSwitchedOnASecondAfterItStarts()
        {
            TestGame.Fresh();
            Cloth cloth = Props.Flag(Vector3.zero);
            Engine.Seconds(0.9f);
            // At 0.9 seconds the cloth is still off and by 1.1 seconds it is on.
            Assert.False(cloth.enabled);
            Engine.Seconds(0.2f);
            Assert.True(cloth.enabled);
        }

        [Fact]
        public void SavePointSavesTheGameThereAndTheNextStartContinuesFromIt()
        {
            Transform player = TestGame.StartLevel();
            // English makes the dialogue line below compare against its English text.
            GameManager.english = true;
            Use(Levels.SavePointPosition);
            Assert.Equal("Game saved.", MainUI.Instance.dialogueWindow.Line.text);
            Assert.Equal(Boot.MapName + "-" + Levels.SaveEntrance, SavedPosition);
            Engine.Seconds(1.5f);
            // By 1.5 seconds after saving the player object has been destroyed.
            Assert.True(player == null);
            TestGame.NoErrors();

            player = TestGame.StartLevel(false, true);
            SavePoint save = UnityEngine.Object.FindObjectOfType<SavePoint>();
            // The restarted player stands at the save point's spawn point.
            Assert.True(Vector3.Distance(save.spawnPoint.position, player.position) < 0.1f, "player at " + player.position);
            TestGame.NoErrors();
        }

        /// <summary>Starts level1 in English and walks into its exit to level2, whose load bar starts from empty again.</summary>
        static Transform ToLevel2()
        {
            Transform player = TestGame.StartLevel();
            GameManager.english = true;
            PlayerSlot.Instance.MovePlayer(Levels.ExitPosition, Quaternion.identity);
            Engine.Seconds(1.5f);
            // Checked mid-load: the load bar starts again from the bottom half.
            Assert.InRange(MainUI.Instance.loadSlider.value, 0f, 0.5f);
            Engine.Seconds(2.5f);
            return player;
        }

        [Fact]
        public void ExitTriggerSavesAndTakesThePlayerToTheSecondMapsEntrance()
        {
            Transform player = ToLevel2();
            Assert.Equal(Levels.Map2Name, SceneManager.GetActiveScene().name);
            Assert.Equal(Levels.Map2Name, MainUI.Instance.levelManager.MapName);
            // The same player transform is carried into level2 rather than a new one being
            // spawned.
            Assert.Same(player, PlayerSlot.playerTransform);
            Assert.True(Vector3.Distance(Levels.Level2Entrance, player.position) < 0.1f, "player at " + player.position);
            Assert.Equal(Levels.Map2Name + "-" + Levels.FromLevel1, SavedPosition);
            TestGame.NoErrors();
        }

        [Fact]
        public void BossComesWithItsLineAndItsDeathSlowsTimeAndShowsItsEndLineThatUnlocksAnAchievement()
        {
            ToLevel2();
            // The extra 1.5 seconds give level2 time to spawn the boss and show its line.
            Engine.Seconds(1.5f);
            LevelManager level = MainUI.Instance.levelManager;
            GameObject boss = UnityEngine.Object.FindObjectOfType<BossGenerator>()._enemy;
            Assert.NotNull(boss);
            Assert.Equal(1, level.EnemyCount);
            Assert.Equal("You will not leave.", MainUI.Instance.dialogueWindow.Line.text);

            boss.GetComponent<AgentHealth>().SimpleDamage(1000);
            // The killing blow slows time to 0.4 at once.
            Assert.Equal(0.4f, Time.timeScale);
            Assert.Equal(1, level.kills);
            Engine.Seconds(10);
            Assert.Equal("The boss is down.", MainUI.Instance.dialogueWindow.Line.text);
            // After ten seconds the end line is shown, the first patches flag is set and time runs
            // at normal speed again.
            Assert.True(Settings.Instance.patches[0]);
            Assert.Equal(1f, Time.timeScale);
            TestGame.NoErrors();
        }
    }
}
