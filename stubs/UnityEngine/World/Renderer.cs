// Stand-in for the Unity engine, written from this project's callers.
using System.Collections.Generic;
using UnityEngine.Rendering;

namespace UnityEngine
{
    /// <summary>Draws nothing: keeps whether it is enabled and its materials.</summary>
    public class Renderer : Component
    {
        public bool enabled { get; set; } = true;
        public Material material { get; set; }
        public Material[] materials { get; set; } = new Material[0];
    }

    public class MeshRenderer : Renderer
    {
        public LightProbeUsage lightProbeUsage { get; set; } = LightProbeUsage.BlendProbes;
    }

    public class SkinnedMeshRenderer : Renderer
    {
        List<float> blendShapeWeights = new List<float>();

        public void SetBlendShapeWeight(int index, float value)
        {
            while (blendShapeWeights.Count <= index) blendShapeWeights.Add(0f);
            blendShapeWeights[index] = value;
        }
    }
}
