/*
 * Builds the content a mod's bundle can name and registers a factory for each under that name: a
 * campaign, a map scene, a playable character, an enemy agent and an inventory item. Register
 * hands AssetBundle the factory methods rather than built objects, so each object is built only
 * when its factory is called. The campaign's new-game entrance code and the canyon's start
 * entrance both use Levels.StartEntrance, which ties a new game of campaign 2 to that entrance.
 * The raider carries the same campaign ID.
 */
using System.Collections.Generic;
using Assets.IntenseTPS.Scripts.AI.AIDirectors.Humanoid;
using Assets.IntenseTPS.Scripts.Common;
using Assets.IntenseTPS.Scripts.Inventory;
using Assets.IntenseTPS.Scripts.Level;
using UnityEngine;

using static Run.Boot;

namespace Run
{
    /// <summary>
    /// What a mod's bundle file can name, one name a line: a second campaign whose new game starts in the canyon, the
    /// canyon's scene (a floor, its LevelManager with the start entrance and an enemy generator of the campaign's red
    /// force), a playable scout, a raider of that force, and a ration item.
    /// </summary>
    public static class Mods
    {
        /// <summary>
        /// These are the keys the bundle file uses, and several of them also become the names of
        /// the built objects.
        /// </summary>
        public const string CampaignName = "Campaign2", MapName = "canyon", CharacterName = "Scout", AgentName = "Raider", ItemName = "Ration";
        /// <summary>
        /// CampaignID goes into the campaign, the canyon's LevelManager and the raider; RationID
        /// becomes the ration's itemID.
        /// </summary>
        public const int CampaignID = 2, RationID = 501;

        public static void Register()
        {
            AssetBundle.RegisterAsset(CampaignName, Campaign);
            // Unlike the other four, the scene goes through RegisterScene, and its factory returns
            // nothing.
            AssetBundle.RegisterScene(MapName, Canyon);
            AssetBundle.RegisterAsset(CharacterName, Scout);
            AssetBundle.RegisterAsset(AgentName, Raider);
            AssetBundle.RegisterAsset(ItemName, Ration);
        }

        static Object Campaign()
        {
            Campaign campaign = FirstCampaign();
            campaign.name = CampaignName;
            campaign.campaignNameE = "Canyon";
            campaign.campaignNameC = "峡谷";
            campaign.campaignDescribeE = "A campaign from a mod.";
            campaign.campaignDescribeC = "模组战役。";
            campaign.campaignId = CampaignID;
            // With MapName "canyon" this gives "canyon-" followed by Levels.StartEntrance, the
            // same name Canyon gives its start entrance.
            campaign.newGameEnrtanCode = MapName + "-" + Levels.StartEntrance;
            campaign.missions = new List<Mission>();
            return campaign;
        }

        static void Canyon()
        {
            LevelManager level = Levels.MapScene(100, CampaignID, MapName, 3);
            GameObject go = level.gameObject;
            MapEntrance start = Child("StartEntrance", go.transform).AddComponent<MapEntrance>();
            start.entranceName = Levels.StartEntrance;
            // The entrance object is its own spawn point.
            start.spawnPoint = start.transform;
            level.mapEntrance.Add(start);
            Child("EnemyGenerator", go.transform, new Vector3(0, 0, 30)).AddComponent<EnemyGenerator>();
            // Activation comes after the entrance is listed and the generator is attached; if the
            // object was inactive, its components wake only now, with both already in place.
            go.SetActive(true);
        }

        static Object Scout()
        {
            GameObject scout = Humanoid.Player();
            scout.name = CharacterName;
            CharacterManager character = scout.GetComponent<CharacterManager>();
            character.characterCode = character.saveFileName = "scout";
            character.characterNameE = "Scout";
            character.characterNameC = "侦察兵";
            Gear.AddTo(scout);
            Enemies.Targetable(scout);
            return scout;
        }

        static Object Raider()
        {
            // Instantiate makes a copy under Prefabs, so the changes below apply to the copy and
            // not to the object Enemies.Soldier returns.
            GameObject raider = Object.Instantiate(Enemies.Soldier(), Prefabs.transform);
            raider.name = AgentName;
            AIDirectorShooterWeaponManager weapons = raider.GetComponent<AIDirectorShooterWeaponManager>();
            weapons.characterNameE = "Raider";
            weapons.characterNameC = "掠夺者";
            weapons.adaptiveCampaignId = CampaignID;
            return raider;
        }

        static Object Ration()
        {
            InventoryItem item = Child(ItemName, Prefabs.transform).AddComponent<InventoryItem>();
            item.itemNameE = "Ration";
            item.itemNameC = "口粮";
            // itemID, itemType and sprites are set by field name through Fields.Set, not by plain
            // assignment like the names above.
            Fields.Set(item, "itemID", RationID);
            Fields.Set(item, "itemType", ItemType.Health);
            Fields.Set(item, "sprites", new List<Sprite> { EmptySprite(ItemName) });
            return item.gameObject;
        }
    }
}
