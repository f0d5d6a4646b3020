using System.Collections.Generic;
using Assets.IntenseTPS.Scripts.Common;
using Assets.IntenseTPS.Scripts.Level;
using UnityEngine;
using UnityEngine.SceneManagement;

using static Run.Boot;

namespace Run
{
    /// <summary>
    /// World props as a scene places them: an aircraft flying its waypoints, a mine, loot boxes that the player opens with
    /// the Use key, a cloth flag; and level2 made known to the game as Boot makes level1 known.
    /// </summary>
    public static class Props
    {
        public const int MineID = 2;
        /// <summary>Where a box drops its items: on the floor before its front, out of its trigger.</summary>
        static readonly Vector3 DropPoint = new Vector3(0, 0.3f, -0.55f);

        public static SimpleAircraft Aircraft(Vector3 position, float moveSpeed, params Vector3[] waypoints)
        {
            GameObject go = new GameObject("Aircraft");
            go.SetActive(false);
            go.transform.position = position;
            go.AddComponent<Rigidbody>().isKinematic = true;
            go.AddComponent<BoxCollider>().size = new Vector3(3f, 1f, 4f);
            AgentHealth health = go.AddComponent<AgentHealth>();
            health.faction = Faction.Red;
            go.AddComponent<DamageReceiver>()._agentHealth = health;
            SimpleAircraft aircraft = go.AddComponent<SimpleAircraft>();
            aircraft.moveSpeed = moveSpeed;
            aircraft.waypoints = new List<Vector3>(waypoints);
            aircraft.health = health;
            aircraft.explosionFx = Explosion();
            go.SetActive(true);
            return aircraft;
        }

        /// <summary>
        /// The level object prefab that ItemPrefabDictionary lists, placed by a level's builder: a mine that explodes when
        /// the player steps within its trigger radius, with a trigger box on the item layer that the Mods window's ray picks.
        /// </summary>
        public static LevelObject Mine()
        {
            GameObject go = Child("Mine", Boot.Prefabs.transform);
            go.layer = Humanoid.ItemLayer;
            BoxCollider box = go.AddComponent<BoxCollider>();
            box.size = new Vector3(0.3f, 0.1f, 0.3f);
            box.isTrigger = true;
            LevelObject levelObject = go.AddComponent<LevelObject>();
            levelObject.levelObjectId = MineID;
            levelObject.ObjectNameE = "Mine";
            levelObject.ObjectNameC = "地雷";
            Mine mine = go.AddComponent<Mine>();
            Fields.Set(mine, "mineEnableLayerMask", (LayerMask)(1 << Humanoid.PlayerLayer));
            mine.explosionFx = Explosion();
            return levelObject;
        }

        /// <summary>A box that drops maxCount of the items, picked at random, and closes again.</summary>
        public static Box Box(Vector3 position, int maxCount, params int[] itemIDs)
        {
            Box box = Usable<Box>("Box", position);
            box.MaxCount = maxCount;
            box.autoReset = true;
            box.cover = Child("Cover", box.transform, new Vector3(0, 0.5f, -0.3f)).transform;
            box.theInstantiatePt = Child("DropPoint", box.transform, DropPoint).transform;
            box.normalObjects = new List<int>(itemIDs);
            box.gameObject.SetActive(true);
            return box;
        }

        /// <summary>A box that drops maxCount of the guns (full gun ids), picked at random, and closes again.</summary>
        public static GunBox GunBox(Vector3 position, int maxCount, params string[] guns)
        {
            GunBox box = Usable<GunBox>("GunBox", position);
            box.MaxCount = maxCount;
            box.autoReset = true;
            box.cover = Child("Cover", box.transform, new Vector3(0, 0.5f, -0.3f)).transform;
            box.theInstantiatePt = Child("DropPoint", box.transform, DropPoint).transform;
            box.normalGuns = new List<string>(guns);
            box.gameObject.SetActive(true);
            return box;
        }

        /// <summary>A flag whose cloth is switched on a second after it starts.</summary>
        public static Cloth Flag(Vector3 position)
        {
            GameObject go = new GameObject("Flag");
            go.transform.position = position;
            Cloth cloth = go.AddComponent<Cloth>();
            cloth.enabled = false;
            go.AddComponent<ClothDelay>();
            return cloth;
        }

        /// <summary>An inactive crate on the usable layer with a trigger box, that the player's Use key finds.</summary>
        static T Usable<T>(string name, Vector3 position) where T : Interconvertible
        {
            GameObject go = new GameObject(name);
            go.SetActive(false);
            go.transform.position = position;
            go.layer = Humanoid.UsableLayer;
            BoxCollider box = go.AddComponent<BoxCollider>();
            box.size = new Vector3(0.6f, 0.6f, 0.6f);
            box.center = new Vector3(0, 0.3f, 0);
            box.isTrigger = true;
            T usable = go.AddComponent<T>();
            usable.TipTextE = "Open";
            usable.TipTextC = "打开";
            return usable;
        }

        static GameObject Explosion()
        {
            GameObject go = Child("Explosion", Boot.Prefabs.transform, Vector3.zero);
            go.AddComponent<Destroy>().destroyTime = 2f;
            return go;
        }

    }
}
