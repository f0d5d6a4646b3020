// Stand-in for the Post-Processing Stack, written from this project's callers: settings held as data, nothing drawn.

namespace UnityEngine.Rendering.PostProcessing
{
    public class PostProcessEffectSettings : ScriptableObject
    {
        public BoolParameter enabled = new BoolParameter { value = true };
    }

    public class Vignette : PostProcessEffectSettings
    {
        public FloatParameter intensity = new FloatParameter();
    }

    public class ColorGrading : PostProcessEffectSettings
    {
        public FloatParameter temperature = new FloatParameter();
        public FloatParameter contrast = new FloatParameter();
        public FloatParameter saturation = new FloatParameter();
    }

    public class MotionBlur : PostProcessEffectSettings
    {
    }

    public class DepthOfField : PostProcessEffectSettings
    {
    }
}
