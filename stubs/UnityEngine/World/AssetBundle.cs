// Stand-in for the Unity engine, written from this project's callers.
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    /// <summary>A bundle holds what the host registered for its file; a file with nothing registered loads as null.</summary>
    public class AssetBundle : Object
    {
        static readonly Dictionary<string, Object[]> registered = new Dictionary<string, Object[]>();

        Object[] assets;

        AssetBundle() { }

        /// <summary>Host: the assets that loading the bundle file at this path gives.</summary>
        public static void Register(string path, params Object[] assets) => registered[Path.GetFullPath(path)] = assets;

        public static AssetBundle LoadFromFile(string path) =>
            registered.TryGetValue(Path.GetFullPath(path), out Object[] assets) ? new AssetBundle { name = Path.GetFileName(path), assets = assets } : null;

        /// <summary>Done at the start of the next frame.</summary>
        public static AssetBundleCreateRequest LoadFromFileAsync(string path)
        {
            var request = new AssetBundleCreateRequest();
            request.onActivate = () => request.assetBundle = LoadFromFile(path);
            PendingLoads.Add(request);
            return request;
        }

        public T[] LoadAllAssets<T>() where T : Object => assets.OfType<T>().ToArray();

        public void Unload(bool unloadAllLoadedObjects) => DestroyImmediate(this);
    }

    public class AssetBundleCreateRequest : AsyncOperation
    {
        public AssetBundle assetBundle { get; internal set; }
    }
}
