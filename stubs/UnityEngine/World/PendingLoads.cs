// Stand-in for the Unity engine, written from this project's callers.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Scene and bundle loads: each is loaded at the start of the frame after it was asked for (progress 0.9), and
    /// completes then, or, while its allowSceneActivation is false, at the start of the first frame after it is set true.
    /// Loads complete in the order they were asked for.
    /// </summary>
    internal static class PendingLoads
    {
        static readonly List<AsyncOperation> queue = new List<AsyncOperation>();
        static readonly HashSet<AsyncOperation> loaded = new HashSet<AsyncOperation>();

        static PendingLoads()
        {
            Engine.BeforeFrame += Run;
            Engine.OnReset += () => { queue.Clear(); loaded.Clear(); };
        }

        internal static void Add(AsyncOperation operation)
        {
            operation.progressSource = () => loaded.Contains(operation) ? 0.9f : 0f;
            queue.Add(operation);
        }

        static void Run()
        {
            loaded.UnionWith(queue);
            while (queue.Count > 0 && loaded.Contains(queue[0]) && queue[0].allowSceneActivation)
            {
                AsyncOperation operation = queue[0];
                queue.RemoveAt(0);
                loaded.Remove(operation);
                operation.Finish();
            }
        }
    }
}
