// Stand-in for the Unity engine, written from this project's callers.
namespace UnityEngine.UI
{
    /// <summary>A UI label: its string is kept.</summary>
    public class Text : MaskableGraphic
    {
        [SerializeField] string m_Text = "";

        public string text { get => m_Text; set => m_Text = value ?? ""; }
    }
}
