// Stand-in for the Unity engine, written from this project's callers.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    /// <summary>
    /// Scenes are built by code that the host registers by scene name. Loading destroys the objects not kept by
    /// DontDestroyOnLoad, then runs that builder, at the start of the next frame.
    /// </summary>
    public static class SceneManager
    {
        static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
        static string activeScene = "";

        static SceneManager()
        {
            Engine.OnReset += () => activeScene = "";
        }

        /// <summary>Host: the code that builds the scene of this name.</summary>
        public static void RegisterBuilder(string sceneName, Action builder) => builders[sceneName] = builder;

        internal static void RemoveBuilder(string sceneName) => builders.Remove(sceneName);

        public static Scene GetActiveScene() => new Scene(activeScene);

        public static void LoadScene(string sceneName) => LoadSceneAsync(sceneName);

        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            if (!builders.TryGetValue(sceneName, out Action builder))
            {
                Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
                return null;
            }
            var operation = new AsyncOperation();
            operation.onActivate = () =>
            {
                Engine.UnloadScene();
                activeScene = sceneName;
                builder();
            };
            PendingLoads.Add(operation);
            return operation;
        }
    }

    public struct Scene
    {
        internal Scene(string name) { this.name = name; }

        public string name { get; }
    }
}
