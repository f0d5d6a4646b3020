// Stand-in for the Unity engine, written from this project's callers.
namespace UnityEngine
{
    /// <summary>The root of a UI; only its scale factor is read.</summary>
    public class Canvas : Behaviour
    {
        [SerializeField] float m_ScaleFactor = 1f;

        public float scaleFactor { get => m_ScaleFactor; set => m_ScaleFactor = value; }
    }
}
