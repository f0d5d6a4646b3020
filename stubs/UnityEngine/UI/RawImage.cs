// Stand-in for the Unity engine, written from this project's callers.
namespace UnityEngine.UI
{
    /// <summary>A UI texture.</summary>
    public class RawImage : MaskableGraphic
    {
        [SerializeField] Texture m_Texture;

        public Texture texture { get => m_Texture; set => m_Texture = value; }
    }
}
