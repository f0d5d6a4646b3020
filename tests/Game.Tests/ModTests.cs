/*
 * Drives the Mods window's editing tools on the running game and checks mods read from bundle
 * files in the mods folder. The Mod helper writes a file whose lines are the names it registers.
 * After TestGame.Restart, the file extension decides whether its names load as a campaign, map,
 * character, agent or item. ClickAt points the simulated mouse at a screen pixel and taps the left
 * button, and Cancel taps the middle button to leave the current tool's mode. Both then let a
 * second of game time pass.
 */
using System.IO;
using System.Linq;
using Assets.IntenseTPS.Scripts.Common;
using Assets.IntenseTPS.Scripts.Inventory;
using Assets.IntenseTPS.Scripts.UI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using Xunit;
using Object = UnityEngine.Object;
using Mods = Run.Mods;

namespace Game.Tests
{
    /// <summary>The Mods window's editing tools, and mods from bundle files: campaigns, characters, AI agents, items and maps.</summary>
    public class ModTests
    {
        /// <summary>A bundle file in the mods folder, in the stand-in's form: one registered name a line.</summary>
        static void Mod(string file, params string[] names) =>
            File.WriteAllLines(Path.Combine(Application.streamingAssetsPath, "mods", file), names);

        static void Click(string name)
        {
            Assert.True(PointerHost.Click(name), name + " takes no click");
            // After the click is accepted, 1.1 s pass before the caller asserts.
            Engine.Seconds(1.1f);
        }

        /// <summary>Points the mouse at that screen point of the map view and clicks the left button.</summary>
        static void ClickAt(float x, float y)
        {
            Input.SetMouse(new Vector2(x, y));
            TestGame.Tap("mouse 0");
            Engine.Seconds(1);
        }

        /// <summary>The middle button ends the window's mode.</summary>
        static void Cancel()
        {
            TestGame.Tap("mouse 2");
            Engine.Seconds(1);
        }

        /// <summary>
        /// Clicks the tag's new-game button, then waits 3 s before the caller confirms a character.
        /// </summary>
        static void NewGame(SaveTag tag)
        {
            Assert.True(PointerHost.Click(tag.newGameButton.gameObject));
            Engine.Seconds(3);
        }

        [Fact]
        public void TheModsWindowPlacesMovesAndDeletesLevelObjectsAndItemsPlacesASoldierSlowsTimeAndSavesTheMap()
        {
            TestGame.Boot();
            Click("ModsButton");
            Click("ModMaps");
            // Loads the first listed map and waits for it; ModsButton then reopens the window over
            // that map.
            Click("ModTag0");
            Engine.Seconds(3);
            Click("ModsButton");
            // The map already holds one CarSpot object; the placed copy is told apart from it
            // below.
            LevelObject first = Object.FindObjectsOfType<LevelObject>().Single(o => o.levelObjectId == Run.Levels.CarSpotID);

            Click("ModObjects");
            Click("ModTag0");
            ClickAt(600, 300);
            LevelObject placed = Object.FindObjectsOfType<LevelObject>().Single(o => o != first && o.levelObjectId == Run.Levels.CarSpotID);
            Click("ModMove");
            // Move picks the object near (600, 306) and drops it at the next clicked point. Moving
            // it 700 px to the right must end with x above 3 and y near 0.
            ClickAt(600, 306);
            ClickAt(1300, 300);
            Cancel();
            Click("ModDelete");
            // Delete removes the object under (960, 175), which must be the original. Unity's
            // overloaded == then reports the destroyed object as null.
            ClickAt(960, 175);
            Cancel();
            Assert.True(first == null);
            Vector3 moved = placed.transform.position;
            Assert.True(moved.x > 3 && Mathf.Abs(moved.y) < 0.01f, "moved to " + moved);

            Click("ModItems");
            Click("ModTag3");
            ClickAt(600, 300);
            // The copy placed from ModTag3 is the rifle lying left of x = -5, which tells it apart
            // from any other rifle.
            InventoryItemID rifle = Object.FindObjectsOfType<InventoryItemID>().Single(i => i.ItemID == Run.Gear.RifleID && i.transform.position.x < -5);
            Click("ModMove");
            ClickAt(600, 306);
            ClickAt(800, 250);
            Cancel();
            // The move to (800, 250) must put it within 0.1 of x = -2.2.
            Assert.True(Mathf.Abs(rifle.transform.position.x + 2.2f) < 0.1f, "moved to " + rifle.transform.position);
            Click("ModDelete");
            ClickAt(800, 256);
            Cancel();
            Assert.True(rifle == null);
            // Saves the edited map; the Restart at the end reloads it.
            Click("ModSave");

            Click("ModTime");
            // The time button toggles between a scale of 0.3 with the pause tip shown and a scale
            // of 1.
            Assert.Equal(0.3f, Time.timeScale);
            Assert.True(MainUI.Instance.pasTip.activeSelf);
            Click("ModTime");
            Assert.Equal(1f, Time.timeScale);
            Click("ModAgents");
            Assert.Equal("士兵", MainUI.Instance.modWindow.modTags[0].tiptext);
            Click("ModTag0");
            // The first agent entry is the soldier, and a click at (960, 400) spawns a Soldier
            // clone.
            ClickAt(960, 400);
            Assert.NotNull(GameObject.Find("Soldier(Clone)"));
            TestGame.NoErrors();

            TestGame.Restart();
            Click("ModsButton");
            Click("ModMaps");
            Click("ModTag0");
            Engine.Seconds(3);
            // After the restart and the map reload, exactly one CarSpot remains, within 0.01 of
            // the moved position.
            Assert.True(Vector3.Distance(moved, Assert.Single(Object.FindObjectsOfType<LevelObject>(), o => o.levelObjectId == Run.Levels.CarSpotID).transform.position) < 0.01f);
            TestGame.NoErrors();
        }

        [Fact]
        public void AModCampaignGetsASaveTagAndItsNewGamePlaysItsMapFromTheMapsBundleWithItsAgents()
        {
            TestGame.Fresh();
            Mod("canyon.ecampaign", Mods.CampaignName);
            // The map bundle is named after the map, and the campaign's new game loads that map
            // from it.
            Mod(Mods.MapName + ".estage", Mods.MapName);
            Mod("squad.efigure", Mods.AgentName);
            TestGame.Restart();

            SaveTag[] tags = Object.FindObjectsOfType<SaveTag>();
            // The built-in and the mod campaign give two save tags, and campnum counts one mod
            // campaign.
            Assert.Equal(2, tags.Length);
            Assert.Equal("+1", MainUI.Instance.campnum.text);
            // The mod campaign's tag is the one whose position text is its map name plus "-start".
            NewGame(tags.Single(t => t.savedPosText.text == Mods.MapName + "-start"));
            // The bundle is kept here so that its unloading can be checked after leaving to the
            // menu.
            AssetBundle map = Object.FindObjectsOfType<AssetBundle>().Single(b => b.name == Mods.MapName + ".estage");
            Assert.True(PointerHost.Click("CharacterOk"));
            Engine.Seconds(3);

            Assert.Equal(Mods.MapName, SceneManager.GetActiveScene().name);
            Assert.Equal(Mods.CampaignID, GameManager.Instance.campaign.campaignId);
            // The player must spawn within 0.1 of the origin, and the red force must hold only the
            // Raider agent from squad.efigure.
            Assert.True(PlayerSlot.playerTransform.position.magnitude < 0.1f, "player at " + PlayerSlot.playerTransform.position);
            Assert.Equal("Raider", Assert.Single(GameManager.Instance.redForce).name);
            Assert.NotNull(GameObject.Find("Raider(Clone)"));
            TestGame.NoErrors();

            MainUI.Instance.BackToMainMuen();
            Engine.Seconds(1);
            // Going back to the main menu unloads the map bundle, which == then reports as null.
            Assert.True(map == null);
        }

        [Fact]
        public void AModCharacterIsOfferedInTheCharacterWindowAModAgentIsListedAndAModItemIsCatalogued()
        {
            TestGame.Fresh();
            Mod("squad.efigure", Mods.CharacterName, Mods.AgentName);
            Mod("ration.eitem", Mods.ItemName);
            TestGame.Restart();

            // One character, one agent and one item give +3.
            Assert.Equal("+3", MainUI.Instance.modnum.text);
            Assert.Equal("Ration", ItemPrefabDictionary.GetItemFromDictionary(Mods.RationID).itemNameE);
            Click("ModsButton");
            Click("ModAgents");
            // The mod agent comes second in the agent list, after the built-in soldier.
            Assert.Equal("掠夺者", MainUI.Instance.modWindow.modTags[1].tiptext);
            Click("CloseMods");
            NewGame(Object.FindObjectOfType<SaveTag>());
            // Choosing the mod character's gear tag shows its name, and the spawned player then
            // carries its characterCode, scout.
            Assert.True(PointerHost.Click(Object.FindObjectsOfType<GearTag>().Single(t => t.character.name == Mods.CharacterName).gameObject));
            Assert.Equal("侦察兵", PlayerSlot.Instance.characterWindow.GearNameText.text);
            Assert.True(PointerHost.Click("CharacterOk"));
            Engine.Frames(2);

            Assert.Equal("scout", PlayerSlot.playerTransform.GetComponent<CharacterManager>().characterCode);
            TestGame.NoErrors();
        }
    }
}
