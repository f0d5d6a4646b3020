// Stand-in for the Post-Processing Stack, written from this project's callers: settings held as data, nothing drawn.

namespace UnityEngine.Rendering.PostProcessing
{
    public class PostProcessVolume : MonoBehaviour
    {
        public PostProcessProfile profile;
    }
}
