using System.Collections.Generic;
using Assets.IntenseTPS.Scripts.AI.AIDirectors.Humanoid;
using Assets.IntenseTPS.Scripts.AI.Debugging;
using Assets.IntenseTPS.Scripts.AI.Other;
using Assets.IntenseTPS.Scripts.AI.ShooterAI;
using Assets.IntenseTPS.Scripts.Common;
using Assets.IntenseTPS.Scripts.Controllers.GameCameras;
using Assets.IntenseTPS.Scripts.Controllers.GameCameras.Cameras;
using Assets.IntenseTPS.Scripts.Controllers.Humanoid.Locomotion;
using Assets.IntenseTPS.Scripts.Controls;
using Assets.IntenseTPS.Scripts.Inventory;
using Assets.IntenseTPS.Scripts.Level;
using Assets.IntenseTPS.Scripts.Vehicles;
using UnityEngine;
using UnityEngine.UI;

using static Run.Boot;

namespace Run
{
    /// <summary>
    /// The maps' scenes, built when GameManager loads them. level1: a floor, its LevelManager with the start entrance
    /// named by the campaign's new-game code, the car spot that the LevelManager builds as a level object, a sign whose
    /// trigger starts a dialogue, the level's end, and two enemy generators that spawn a patrolling soldier and a wandering scout
    /// when the player comes near; a save point that the player uses, an exit whose trigger leads to level2,
    /// and the gear, walls, mine and props of <see cref="Depot"/>.
    /// </summary>
    public static class Levels
    {
        public const string StartEntrance = "start";
        public const int CarSpotID = 1;
        public const string CarCamID = "Car";
        public static readonly Vector3 CarSpotPosition = new Vector3(0, 0, 4);
        public static readonly Vector3 SignPosition = new Vector3(-6, 0, 0);
        public static readonly Vector3 EndPosition = new Vector3(20, 0, -20);
        public static readonly Vector3 EnemyPosition = new Vector3(0, 0, -70);
        public const string SaveEntrance = "save";
        public const string Map2Name = "level2";
        public const string FromLevel1 = "fromLevel1";
        public static readonly Vector3 SavePointPosition = new Vector3(6, 0, 0);
        public static readonly Vector3 ExitPosition = new Vector3(-20, 0, 20);
        public static readonly Vector3 Level2Entrance = new Vector3(5, 0, 5);
        public static readonly Vector3 BossPosition = new Vector3(0, 0, 40);
        public static readonly Vector3 GunBoxPosition = new Vector3(3f, 0, 5.6f);
        public static readonly Vector3 LootBoxPosition = new Vector3(4.2f, 0, 5.6f);
        public static readonly Vector3 CoverWallPosition = new Vector3(4, 0, -3);
        public static readonly Vector3 EnemyWallPosition = new Vector3(0, 0, -60);
        public static readonly Vector3 MinePosition = new Vector3(7.6f, 0, -4.5f);

        public static void Level1()
        {
            LevelManager level = MapScene(200, 1, Boot.MapName, 1);
            GameObject go = level.gameObject;
            level.offsetCoefficient = 2f;
            level.camStartPoints.Add(Child("CameraStart", go.transform, new Vector3(0, 4f, -6f)).transform);

            MapEntrance start = Child("StartEntrance", go.transform, Vector3.zero).AddComponent<MapEntrance>();
            start.entranceName = StartEntrance;
            start.spawnPoint = start.transform;
            level.mapEntrance.Add(start);

            LevelObjBuilder car = Child("CarSpotBuilder", go.transform, CarSpotPosition).AddComponent<LevelObjBuilder>();
            car.levelObjId = CarSpotID;
            level.levelObjBuilders.Add(car);

            SignBoard sign = Child("Sign", go.transform, SignPosition).AddComponent<SignBoard>();
            sign.dialogueSequences = new List<DialogueSequence> { Talk() };
            Trigger("SignTrigger", sign);

            LevelEnder end = Child("LevelEnd", go.transform, EndPosition).AddComponent<LevelEnder>();
            end.ending = ScriptableObject.CreateInstance<PlotEnding>();
            end.ending.name = "Escaped";
            end.ending.endingNameE = "Escaped";
            end.ending.endingNameC = "逃脱";
            end.ending.endingTextE = "You left the town.";
            end.ending.endingTextC = "你离开了小镇。";
            Trigger("EndTrigger", end);

            Guards(go.transform);

            GameObject savePoint = Child("SavePoint", go.transform, SavePointPosition);
            savePoint.layer = Humanoid.UsableLayer;
            BoxCollider saveBox = savePoint.AddComponent<BoxCollider>();
            saveBox.center = new Vector3(0, 0.5f, 0);
            saveBox.isTrigger = true;
            SavePoint save = savePoint.AddComponent<SavePoint>();
            save.entranceName = SaveEntrance;
            save.spawnPoint = Child("SaveSpawn", savePoint.transform, new Vector3(0, 0, -2f)).transform;
            save.TipTextE = "Save";
            save.TipTextC = "保存";
            save.dialogueSequences = new List<DialogueSequence> { Line("SaveTalk", "Game saved.", "游戏已保存。") };
            level.playerSavePoint.Add(save);

            MapEntrance exit = Child("ExitToLevel2", go.transform, ExitPosition).AddComponent<MapEntrance>();
            exit.entranceName = "toLevel2";
            exit.targetPosCode = Map2Name + "-" + FromLevel1;
            exit.spawnPoint = Child("ExitSpawn", exit.transform, new Vector3(0, 0, -3f)).transform;
            Trigger("ExitTrigger", exit);
            level.mapEntrance.Add(exit);

            Marker("CarMarker", go.transform, CarSpotPosition, 0);
            Marker("EndMarker", go.transform, EndPosition, 1);
            level.ChatLines = new List<DialogueSequence> { Line("Chat", "Stay out of sight.", "别被发现。") };
            level.AlarmLines = new List<DialogueSequence> { Line("AlarmChat", "Keep moving!", "别停下！") };
            level.AlarmUpLine = Line("AlarmUp", "They have seen you!", "你被发现了！");
            level.AlarmDownLine = Line("AlarmDown", "They lost you.", "他们跟丢了。");

            Depot(level);
            go.SetActive(true);
        }

        public static readonly Vector3 ScoutPosition = new Vector3(12, 0, -74);
        public static readonly Vector3 DropPosition = new Vector3(-35, 0, -35);
        public static readonly Vector3 WalkerPosition = new Vector3(15, 0, 10);

        /// <summary>
        /// The generators' soldiers, of one faction: at <see cref="EnemyPosition"/> a soldier who patrols the level's route around it;
        /// at <see cref="ScoutPosition"/> a scout who wanders and, as its generator is not important, sleeps while the player is far.
        /// </summary>
        static void Guards(Transform level)
        {
            PatrolRoute route = Child("PatrolRoute", level, EnemyPosition).AddComponent<PatrolRoute>();
            Fields.Set(route, "patrolPositions", new List<Vector3> { new Vector3(-8, 0, 0), new Vector3(-8, 0, -10), new Vector3(8, 0, -10), new Vector3(8, 0, 0) });
            GameObject templates = Child("SoldierTemplates", level);
            templates.SetActive(false);
            GameObject patroller = Object.Instantiate(Enemies.Soldier(), templates.transform);
            patroller.name = "Soldier";
            Fields.Set(patroller.GetComponent<AIDirectorLocomotion>(), "patrolRoute", route);
            Child("EnemyGenerator", level, EnemyPosition).AddComponent<EnemyGenerator>().enemys = new List<GameObject> { patroller };

            EnemyGenerator scouts = Child("ScoutGenerator", level, ScoutPosition).AddComponent<EnemyGenerator>();
            scouts.important = false;
            scouts.enemys = new List<GameObject> { Enemies.Scout() };
        }

        /// <summary>
        /// The AI's debug tools: a shooter dropper whose key drops a soldier that shows its brain's plan and goals on a panel over
        /// its head, and a walker that the locomotion order tester sends on to its next point on the same key.
        /// </summary>
        static void AIDebugging(Transform level)
        {
            ShooterDropper dropper = Child("ShooterDropper", level).AddComponent<ShooterDropper>();
            dropper.soldierDropPoints = new List<Transform> { Child("DropPoint", dropper.transform, DropPosition).transform };
            dropper.soldierPrefabs = new List<GameObject> { DebugSoldier() };
            dropper.soldierParent = dropper.transform;

            GameObject walker = Child("Walker", level, WalkerPosition);
            walker.layer = Enemies.EnemyLayer;
            Humanoid.Body(walker);
            Enemies.Walker(walker);
            LocomOrderTester tester = walker.AddComponent<LocomOrderTester>();
            tester.speed = LocomSpeedType.Walk;
            tester._testTransforms = new List<Transform>();
            foreach (Vector3 point in new[] { new Vector3(0, 0, 0), new Vector3(10, 0, 0), new Vector3(10, 0, 10) })
                tester._testTransforms.Add(Child("WalkerPoint", level, WalkerPosition + point).transform);
        }

        static GameObject debugSoldier;

        /// <summary>The soldier with two brain debuggers on a panel over his head: his active plan and his goals in order.</summary>
        static GameObject DebugSoldier()
        {
            if (debugSoldier) return debugSoldier;
            GameObject go = Object.Instantiate(Enemies.Soldier(), Boot.Prefabs.transform);
            go.name = "DebugSoldier";
            GameObject panel = Ui("BrainPanel", go.transform, typeof(Canvas));
            panel.transform.localPosition = new Vector3(0, 2.2f, 0);
            GameObject entry = Ui("Entry", panel.transform);
            Ui("Text", entry.transform, typeof(Text));
            foreach (DebugType what in new[] { DebugType.ActivePlan, DebugType.GoalOrder })
            {
                AIBrainSceneDebugger debugger = Ui(what.ToString(), panel.transform).AddComponent<AIBrainSceneDebugger>();
                Fields.Set(debugger, "aiMono", go.GetComponent<AIMonoShooter>());
                Fields.Set(debugger, "debugWhat", what);
                Fields.Set(debugger, "scrollEntry", entry);
                Fields.Set(debugger, "titleText", Ui("Title", debugger.transform, typeof(Text)).GetComponent<Text>());
                Fields.Set(debugger, "content_gr", Ui("Content", debugger.transform, typeof(GridLayoutGroup)).GetComponent<GridLayoutGroup>());
            }
            return debugSoldier = go;
        }

        /// <summary>
        /// What level1 holds to fight with: near the start a gun box (any gun but the rifle) and a loot box (throwables,
        /// food, ammo), the rifle, both of its ammo types, its flashlight and laser, two grenades and a medkit on the floor
        /// before them, a low wall to take cover behind and the spot of a mine beyond its end that the LevelManager builds
        /// as a level object; a low wall before the enemy generator that the soldier takes cover behind; a flag beside the
        /// start and an aircraft circling above.
        /// </summary>
        static void Depot(LevelManager level)
        {
            Loot(Gear.BulletID, new Vector3(3.1f, 0, 2.6f));
            Loot(Gear.ApBulletID, new Vector3(4.1f, 0, 2.6f));
            Loot(Gear.MedkitID, new Vector3(3.6f, 0, 2.9f));
            Loot(Gear.GrenadeID, new Vector3(3.1f, 0, 3.5f));
            Loot(Gear.GrenadeID, new Vector3(4.1f, 0, 3.5f));
            Loot(Gear.FlashlightID, new Vector3(3.6f, 0, 3.8f));
            Loot(Gear.LaserID, new Vector3(3.05f, 0, 4.35f));
            Loot(Gear.RifleID, new Vector3(3.6f, 0, 4.65f)).transform.rotation = Quaternion.Euler(0, 90, 0);
            Props.GunBox(GunBoxPosition, 1, Gear.FullID(Gear.AkID), Gear.FullID(Gear.PistolID), Gear.FullID(Gear.SemiautoID),
                Gear.FullID(Gear.BoltActionID), Gear.FullID(Gear.MgID), Gear.FullID(Gear.RpgID));
            Props.Box(LootBoxPosition, 2, Gear.GrenadeID, Gear.PokeBallID, Gear.MedkitID, Gear.FoodID, Gear.BulletID, Gear.RocketID);
            Wall("CoverWall", CoverWallPosition, new Vector3(3, 0.9f, 0.3f));
            Wall("EnemyWall", EnemyWallPosition, new Vector3(1.5f, 0.9f, 0.3f));
            LevelObjBuilder mine = Child("MineBuilder", level.transform, MinePosition).AddComponent<LevelObjBuilder>();
            mine.levelObjId = Props.MineID;
            level.levelObjBuilders.Add(mine);
            Props.Flag(new Vector3(-3, 0, -2));
            Props.Aircraft(new Vector3(0, 30, 0), 5f, new Vector3(40, 30, 0), new Vector3(40, 30, 40), new Vector3(0, 30, 40));
        }

        /// <summary>An item on the floor as the world holds it: ammo in its box, anything else itself.</summary>
        static GameObject Loot(int itemID, Vector3 position)
        {
            InventoryItem item = ItemPrefabDictionary.GetItemFromDictionary(itemID);
            DropContainer box = item.GetComponent<DropContainer>();
            return Object.Instantiate(box ? box.ContainerPrefab : item.gameObject, position + Vector3.up * 0.15f, Quaternion.identity);
        }

        /// <summary>A low wall of the world's layer, standing on the floor.</summary>
        static void Wall(string name, Vector3 position, Vector3 size)
        {
            GameObject wall = new GameObject(name);
            wall.transform.position = position;
            BoxCollider box = wall.AddComponent<BoxCollider>();
            box.size = size;
            box.center = new Vector3(0, size.y / 2, 0);
        }

        /// <summary>level2: a floor and its LevelManager with the entrance that level1's exit leads to, and a boss that comes when the player is near; its end line unlocks achievement 0; the AI's debug tools.</summary>
        public static void Level2()
        {
            LevelManager level = MapScene(100, 1, Map2Name, 2);
            GameObject go = level.gameObject;
            level.offsetCoefficient = 2f;

            MapEntrance entrance = Child("FromLevel1", go.transform, Level2Entrance).AddComponent<MapEntrance>();
            entrance.entranceName = FromLevel1;
            entrance.spawnPoint = entrance.transform;
            level.mapEntrance.Add(entrance);

            BossGenerator boss = Child("BossGenerator", go.transform, BossPosition).AddComponent<BossGenerator>();
            boss.enemys = new List<GameObject> { Enemies.Soldier() };
            boss.startDialogue = Line("BossTalk", "You will not leave.", "你走不了。");
            boss.endDialogue = Line("BossDown", "The boss is down.", "头目倒下了。");
            boss.endDialogue.patchToUnlockId = 0;

            AIDebugging(go.transform);

            go.SetActive(true);
        }

        /// <summary>A map's floor and its LevelManager, inactive until the map's objects are set.</summary>
        internal static LevelManager MapScene(float floorSize, int campaignId, string mapName, int levelObjectCode)
        {
            GameObject floor = new GameObject("Floor", typeof(BoxCollider));
            floor.GetComponent<BoxCollider>().size = new Vector3(floorSize, 1, floorSize);
            floor.transform.position = new Vector3(0, -0.5f, 0);

            GameObject go = new GameObject("LevelManager");
            go.SetActive(false);
            LevelManager level = go.AddComponent<LevelManager>();
            level.campaignId = campaignId;
            level.MapName = mapName;
            level.levelObjectCode = levelObjectCode;
            level.mapImage = Boot.EmptySprite(mapName + "Map");
            level.landMark = Child("LandMark", go.transform, Vector3.zero).transform;
            return level;
        }

        /// <summary>The campaign's one mission: find the car, then leave the town, both in level1.</summary>
        public static Mission FirstMission()
        {
            return new Mission
            {
                missionIcon = Boot.EmptySprite("mission1"),
                missionPhases = new List<MissionPhase>
                {
                    new MissionPhase { phaseMap = Boot.MapName, phaseNameE = "Find the car", phaseNameC = "找到汽车" },
                    new MissionPhase { phaseMap = Boot.MapName, phaseNameE = "Leave the town", phaseNameC = "离开小镇" }
                }
            };
        }

        /// <summary>Two lines of the campaign's character 0; they move the mission on to its second phase.</summary>
        public static DialogueSequence Talk()
        {
            DialogueSequence talk = ScriptableObject.CreateInstance<DialogueSequence>();
            talk.name = "SignTalk";
            talk.poltDialogue = true;
            talk.missionCode = 0;
            talk.phasesCode = 1;
            talk.dialogueSequence = new List<DialogueLine>
            {
                new DialogueLine { Eline = "The car is yours.", Cline = "车是你的了。" },
                new DialogueLine { FaceType = 1, Eline = "Drive it away.", Cline = "把它开走。" }
            };
            return talk;
        }

        /// <summary>A one-line dialogue of the campaign's character 0.</summary>
        static DialogueSequence Line(string name, string english, string chinese)
        {
            DialogueSequence line = ScriptableObject.CreateInstance<DialogueSequence>();
            line.name = name;
            line.dialogueSequence = new List<DialogueLine> { new DialogueLine { Eline = english, Cline = chinese } };
            return line;
        }

        /// <summary>
        /// The level object prefab that ItemPrefabDictionary lists: the car's spot, a small body that rests on the ground,
        /// whose child VehicleEntance the player uses to get in; the car leaves a copy of it where the player gets out.
        /// </summary>
        public static LevelObject CarSpot()
        {
            GameObject go = Child("CarSpot", Boot.Prefabs.transform, Vector3.zero);
            LevelObject spot = go.AddComponent<LevelObject>();
            spot.levelObjectId = CarSpotID;
            spot.ObjectNameE = "Car";
            spot.ObjectNameC = "汽车";
            go.AddComponent<Rigidbody>();
            BoxCollider body = go.AddComponent<BoxCollider>();
            body.size = new Vector3(0.5f, 0.2f, 0.5f);
            body.center = new Vector3(0, 0.1f, 0);
            GameObject door = Child("VehicleEntance", go.transform, new Vector3(0, 0.5f, 0));
            door.layer = Humanoid.UsableLayer;
            door.AddComponent<BoxCollider>().isTrigger = true;
            VehicleEntance entrance = door.AddComponent<VehicleEntance>();
            entrance.TipTextE = "Drive";
            entrance.TipTextC = "驾驶";
            entrance.vehicle = Car(spot);
            return spot;
        }

        static GameObject Car(LevelObject spot)
        {
            GameObject go = Child("Car", Boot.Prefabs.transform, Vector3.zero);
            go.layer = Humanoid.PlayerLayer;
            go.AddComponent<Rigidbody>().mass = 1000f;
            BoxCollider body = go.AddComponent<BoxCollider>();
            body.size = new Vector3(2f, 1f, 4f);
            body.center = new Vector3(0, 0.5f, 0);
            go.AddComponent<UserInput>();
            AgentHealth health = go.AddComponent<AgentHealth>();
            Enemies.Targetable(go);
            ThirdPersonCamProps cam = ScriptableObject.CreateInstance<ThirdPersonCamProps>();
            cam.name = CarCamID;
            Fields.Set(cam, "iD", CarCamID);
            Fields.Set(cam, "thirdPersonOffsetMid", new Vector3(0, 2.5f, -7f));
            Fields.Set(go.AddComponent<CameraManager>(), "_predefinedThirdPersonCamProps", new List<ThirdPersonCamProps> { cam });
            CarManager car = go.AddComponent<CarManager>();
            car.carLights = Child("Lights", go.transform, new Vector3(0, 0.5f, 2f));
            car.carLights.SetActive(false);
            CarManagerInputModder input = go.AddComponent<CarManagerInputModder>();
            input.Defcam = CarCamID;
            input.health = health;
            input.offCarNearRayMask = Humanoid.WorldMask;
            GameObject exit = Child("ExitLeft", go.transform, new Vector3(-2f, 0.5f, 0));
            exit.transform.localRotation = Quaternion.Euler(0, -90f, 0);
            input.offCarPoint = new List<Transform> { exit.transform };
            input.vehicleEntance = spot.gameObject;
            return go;
        }

        /// <summary>A plot marker of the campaign's one mission: the minimap's tag points at it while its phase is the current one.</summary>
        static void Marker(string name, Transform parent, Vector3 position, int phase)
        {
            ContentControl marker = Child(name, parent, position).AddComponent<ContentControl>();
            marker.phasesCodes = new List<int> { phase };
            marker.isTarget = true;
        }

        /// <summary>A trigger box beside the target that uses it when anything enters.</summary>
        static void Trigger(string name, Interconvertible target)
        {
            GameObject go = Child(name, target.transform, new Vector3(0, 1.2f, 0));
            BoxCollider box = go.AddComponent<BoxCollider>();
            box.size = new Vector3(2f, 2f, 2f);
            box.isTrigger = true;
            go.AddComponent<InterconTrigger>().target = target;
        }

    }
}
