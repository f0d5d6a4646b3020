// Stand-in for the Standard Assets water, written from this project's callers: a component that draws nothing.

namespace UnityStandardAssets.Water
{
    public class Water : UnityEngine.MonoBehaviour
    {
    }
}
