// Stand-in for the Unity engine, written from this project's callers.

namespace UnityEngine.Rendering
{
    public enum LightProbeUsage { Off = 0, BlendProbes = 1 }
}
