// Stand-in for the Unity engine, written from this project's callers.
namespace UnityEngine.UI
{
    /// <summary>A UI sprite.</summary>
    public class Image : MaskableGraphic
    {
        [SerializeField] Sprite m_Sprite;

        public Sprite sprite { get => m_Sprite; set => m_Sprite = value; }
    }
}
