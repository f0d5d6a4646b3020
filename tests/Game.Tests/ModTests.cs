using System;
using System.IO;
using System.Linq;
using Assets.IntenseTPS.Scripts.AI.AIDirectors.Humanoid;
using Assets.IntenseTPS.Scripts.Common;
using Assets.IntenseTPS.Scripts.Inventory;
using Assets.IntenseTPS.Scripts.Level;
using Assets.IntenseTPS.Scripts.Other;
using Assets.IntenseTPS.Scripts.UI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using Xunit;
using Object = UnityEngine.Object;

namespace Game.Tests
{
    /// <summary>Mods from asset bundles: campaigns, characters and AI agents, and maps whose scene is in a bundle.</summary>
    public class ModTests
    {
        static readonly string Mods = Path.Combine(Application.streamingAssetsPath, "mods");
        const string ModMap = "canyon";
        static readonly Vector3 Entrance = new Vector3(3, 0, 3);

        /// <summary>A mod file in the mods folder and what its bundle holds.</summary>
        static void Mod(string file, params Object[] assets)
        {
            string path = Path.Combine(Mods, file);
            File.WriteAllText(path, "");
            AssetBundle.Register(path, assets);
        }

        /// <summary>The program started on the mods folder, without TestGame.Restart's engine reset, so the bundles' prefabs made before it stay.</summary>
        static void StartGame()
        {
            Run.Boot.RegisterAll();
            Run.Boot.BootScene();
        }

        static void NewGame(SaveTag tag)
        {
            Assert.True(PointerHost.Click(tag.newGameButton.gameObject));
            Engine.Seconds(3);
        }

        static void Click(string name)
        {
            Assert.True(PointerHost.Click(name), name + " takes no click");
            Engine.Seconds(1.1f);
        }


        /// <summary>The scene of the mod map, as its bundle holds it: a floor, and a level of campaign 2 with its entrance and a save point.</summary>
        static void Canyon()
        {
            GameObject floor = new GameObject("Floor", typeof(BoxCollider));
            floor.GetComponent<BoxCollider>().size = new Vector3(50, 1, 50);
            floor.transform.position = new Vector3(0, -0.5f, 0);
            GameObject go = new GameObject("LevelManager");
            go.SetActive(false);
            LevelManager level = go.AddComponent<LevelManager>();
            level.campaignId = 2;
            level.MapName = ModMap;
            level.landMark = go.transform;
            MapEntrance start = new GameObject("Start").AddComponent<MapEntrance>();
            start.entranceName = "start";
            start.transform.position = Entrance;
            start.spawnPoint = start.transform;
            level.mapEntrance.Add(start);
            SavePoint camp = new GameObject("Camp").AddComponent<SavePoint>();
            camp.entranceName = "camp";
            camp.spawnPoint = camp.transform;
            go.SetActive(true);
        }

        [Fact]
        public void AModCampaignGetsASaveTagAndItsNewGameLoadsItsMapFromTheMapsBundle()
        {
            TestGame.Fresh();
            Campaign campaign = Run.Boot.FirstCampaign();
            campaign.campaignId = 2;
            campaign.newGameEnrtanCode = ModMap + "-start";
            Mod("second.ecampaign", campaign);
            Mod(ModMap + ".estage");
            SceneManager.RegisterBuilder(ModMap, Canyon);
            StartGame();

            SaveTag[] tags = Object.FindObjectsOfType<SaveTag>();
            Assert.Equal(2, tags.Length);
            Assert.Equal("+1", MainUI.Instance.campnum.text);
            NewGame(tags.Single(t => t.savedPosText.text == campaign.newGameEnrtanCode));
            AssetBundle map = Object.FindObjectsOfType<AssetBundle>().Single(b => b.name == ModMap + ".estage");
            Assert.True(PointerHost.Click("CharacterOk"));
            Engine.Frames(2);

            Assert.Equal(ModMap, SceneManager.GetActiveScene().name);
            Assert.Same(campaign, GameManager.Instance.campaign);
            Assert.True(Vector3.Distance(Entrance, PlayerSlot.playerTransform.position) < 0.1f, "player at " + PlayerSlot.playerTransform.position);
            Object.FindObjectOfType<SavePoint>().Use();
            Assert.Equal(ModMap + "-camp", XmlSerializeDeserialize.GetMatchingMissionData(2, "", false).playerSavePosition);
            TestGame.NoErrors();

            MainUI.Instance.BackToMainMuen();
            Engine.Seconds(1);
            Assert.True(map == null);
        }

        [Fact]
        public void AModCharacterIsOfferedInTheCharacterWindowAModAgentIsListedAndJoinsItsCampaignsForcesAndAModItemIsCatalogued()
        {
            TestGame.Fresh();
            GameObject character = Run.Humanoid.Player();
            Transform holder = character.transform.parent;
            Object.DontDestroyOnLoad(holder.gameObject);
            CharacterManager manager = character.GetComponent<CharacterManager>();
            manager.characterCode = "scout";
            manager.characterNameC = manager.characterNameE = "Scout";
            GameObject agent = new GameObject("Raider");
            agent.transform.SetParent(holder, false);
            agent.AddComponent<AgentHealth>().faction = Faction.Red;
            AIDirectorShooterWeaponManager weapons = agent.AddComponent<AIDirectorShooterWeaponManager>();
            weapons.adaptiveCampaignId = 1;
            weapons.characterNameC = weapons.characterNameE = "Raider";
            InventoryItem item = new GameObject("Crate").AddComponent<InventoryItem>();
            item.transform.SetParent(holder, false);
            Run.Fields.Set(item, "itemID", 501);
            Mod("squad.efigure", character, agent);
            Mod("crate.eitem", item.gameObject);
            StartGame();
            Run.Gear.AddTo(character);

            Assert.Equal("+3", MainUI.Instance.modnum.text);
            Assert.Same(item, ItemPrefabDictionary.GetItemFromDictionary(501));
            Click("ModsButton");
            Click("ModAgents");
            Assert.Equal("Raider", Assert.Single(MainUI.Instance.modWindow.modTags, t => t.gameObject.activeSelf).tiptext);
            Click("CloseMods");
            NewGame(Object.FindObjectOfType<SaveTag>());
            Assert.True(PointerHost.Click(Object.FindObjectsOfType<GearTag>().Single(t => t.character == character).gameObject));
            Assert.Equal("Scout", PlayerSlot.Instance.characterWindow.GearNameText.text);
            Assert.True(PointerHost.Click("CharacterOk"));
            Engine.Frames(2);

            Assert.Equal("scout", PlayerSlot.playerTransform.GetComponent<CharacterManager>().characterCode);
            Assert.Contains(agent, GameManager.Instance.redForce);
            TestGame.NoErrors();
        }
    }
}
