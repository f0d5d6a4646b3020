// Stand-in for the Unity engine, written from this project's callers.
// Placeholders for the engine entry points that other parts of the stand-in own; each part deletes its line.
namespace UnityEngine
{
}
