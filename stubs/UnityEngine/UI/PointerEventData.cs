// Stand-in for the Unity engine, written from this project's callers.
namespace UnityEngine.EventSystems
{
    /// <summary>The pointer's state passed to the handlers: its screen point and the camera of the pressed object's canvas.</summary>
    public class PointerEventData
    {
        public Vector2 position { get; set; }
        public Camera pressEventCamera { get; set; }
    }
}
