// Stand-in for the Unity engine, written from this project's callers.
namespace UnityEngine
{
    public enum RenderMode { ScreenSpaceOverlay = 0, ScreenSpaceCamera = 1, WorldSpace = 2 }

    /// <summary>
    /// The root of a UI: its scale factor, and how it is drawn. An overlay canvas's world positions are screen pixels;
    /// a camera or world-space canvas is seen through its worldCamera (Camera.main when it has none).
    /// </summary>
    public class Canvas : Behaviour
    {
        [SerializeField] float m_ScaleFactor = 1f;
        [SerializeField] RenderMode m_RenderMode = RenderMode.ScreenSpaceOverlay;
        [SerializeField] Camera m_Camera;

        public float scaleFactor { get => m_ScaleFactor; set => m_ScaleFactor = value; }
        public RenderMode renderMode { get => m_RenderMode; set => m_RenderMode = value; }
        public Camera worldCamera { get => m_Camera; set => m_Camera = value; }
    }
}
