// Stand-in for the Unity engine, written from this project's callers.
namespace UnityEngine
{
    public enum HumanBodyBones { Head = 10, LeftHand = 17, RightHand = 18 }
}
