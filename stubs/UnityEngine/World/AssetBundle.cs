// Stand-in for the Unity engine, written from this project's callers.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    /// <summary>
    /// A bundle file is plain text, one asset a line: the name of an object or a scene that the host registered. Loading
    /// it makes the named objects and lets SceneManager load the named scenes until the bundle is unloaded. A file with a
    /// name that nothing registered can't be read and loads as null.
    /// </summary>
    public class AssetBundle : Object
    {
        static readonly Dictionary<string, Func<Object>> objects = new Dictionary<string, Func<Object>>();
        static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();

        Object[] assets;
        string[] sceneNames;

        AssetBundle() { }

        /// <summary>Host: the object that a bundle line of this name makes when the bundle loads.</summary>
        public static void RegisterAsset(string name, Func<Object> make) => objects[name] = make;

        /// <summary>Host: the builder of the scene that a bundle line of this name holds.</summary>
        public static void RegisterScene(string name, Action builder) => scenes[name] = builder;

        public static AssetBundle LoadFromFile(string path)
        {
            string[] names = File.ReadAllLines(path).Select(l => l.Trim()).Where(l => l != "").ToArray();
            string unknown = names.FirstOrDefault(n => !objects.ContainsKey(n) && !scenes.ContainsKey(n));
            if (unknown != null)
            {
                Debug.LogError("Unable to read AssetBundle '" + path + "': nothing is registered as '" + unknown + "'.");
                return null;
            }
            var bundle = new AssetBundle { name = Path.GetFileName(path), sceneNames = names.Where(scenes.ContainsKey).ToArray() };
            bundle.assets = names.Where(objects.ContainsKey).Select(n => objects[n]()).ToArray();
            foreach (string scene in bundle.sceneNames) SceneManager.RegisterBuilder(scene, scenes[scene]);
            return bundle;
        }

        /// <summary>Done at the start of the next frame.</summary>
        public static AssetBundleCreateRequest LoadFromFileAsync(string path)
        {
            var request = new AssetBundleCreateRequest();
            request.onActivate = () => request.assetBundle = LoadFromFile(path);
            PendingLoads.Add(request);
            return request;
        }

        public T[] LoadAllAssets<T>() where T : Object => assets.OfType<T>().ToArray();

        public void Unload(bool unloadAllLoadedObjects)
        {
            foreach (string scene in sceneNames) SceneManager.RemoveBuilder(scene);
            DestroyImmediate(this);
        }
    }

    public class AssetBundleCreateRequest : AsyncOperation
    {
        public AssetBundle assetBundle { get; internal set; }
    }
}
