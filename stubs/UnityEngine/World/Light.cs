// Stand-in for the Unity engine, written from this project's callers.

namespace UnityEngine
{
    /// <summary>Lights nothing: keeps its settings.</summary>
    public class Light : Behaviour
    {
        public LightType type { get; set; } = LightType.Point;
        public LightRenderMode renderMode { get; set; }
        public Color color { get; set; } = Color.white;
        public float intensity { get; set; } = 1f;
        public float bounceIntensity { get; set; } = 1f;
        public float range { get; set; } = 10f;
        public Texture cookie { get; set; }
    }

    public enum LightType { Spot = 0, Directional = 1, Point = 2 }

    public enum LightRenderMode { Auto = 0, ForcePixel = 1, ForceVertex = 2 }
}
