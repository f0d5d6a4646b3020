// Stand-in for the Post-Processing Stack, written from this project's callers: settings held as data, nothing drawn.
using System.Collections.Generic;

namespace UnityEngine.Rendering.PostProcessing
{
    public class PostProcessProfile : ScriptableObject
    {
        public List<PostProcessEffectSettings> settings = new List<PostProcessEffectSettings>();

        /// <summary>The profile's settings of type T, if it has them.</summary>
        public bool TryGetSettings<T>(out T outSetting) where T : PostProcessEffectSettings
        {
            foreach (PostProcessEffectSettings setting in settings)
                if (setting is T found)
                {
                    outSetting = found;
                    return true;
                }
            outSetting = null;
            return false;
        }
    }
}
