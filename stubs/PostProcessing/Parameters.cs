// Stand-in for the Post-Processing Stack, written from this project's callers: settings held as data, nothing drawn.
using System;

namespace UnityEngine.Rendering.PostProcessing
{
    [Serializable]
    public class ParameterOverride<T>
    {
        public T value;
    }

    [Serializable]
    public class FloatParameter : ParameterOverride<float>
    {
    }

    [Serializable]
    public class BoolParameter : ParameterOverride<bool>
    {
    }
}
