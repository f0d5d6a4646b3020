using UnityEngine;

namespace Assets.IntenseTPS.Scripts.AI
{
    /// <summary>
    /// Speaks the agent's lines: the plan step it starts and "Down" when it dies.
    /// </summary>
    public class AIVoice : MonoBehaviour
    {
        public void Say(string text)
        {
            Debug.Log(name + " : " + text);
        }
    }
}
