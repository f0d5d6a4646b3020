// Stand-in for the Unity engine, written from this project's callers.

namespace UnityEngine
{
    public class AudioListener : Behaviour
    {
    }
}
