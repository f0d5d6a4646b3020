using System;
using UnityEngine;

namespace Assets.IntenseTPS.Scripts.AI
{
    /// <summary>
    /// An easy wrapper to IAImessage
    /// </summary>
    public class AIMessageArgs : EventArgs
    {
        /// <summary>
        /// Carries a single message through standard EventHandler events.
        /// </summary>
        public IAIMessage IMessage { get; private set; }

        public AIMessageArgs(IAIMessage _iMessage)
        {
            IMessage = _iMessage;
        }
    }
}
