// Stand-in for the game's copy of IngameDebugConsole, written from this project's callers.

namespace IngameDebugConsole
{
    /// <summary>The console window: only whether it is shown.</summary>
    public class DebugLogManager
    {
        public static DebugLogManager instance = new DebugLogManager();

        public bool isLogWindowVisible;

        /// <summary>Shows the window if hidden, else hides it.</summary>
        public void Key()
        {
            isLogWindowVisible = !isLogWindowVisible;
        }
    }
}
