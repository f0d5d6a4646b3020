/*
 * Agent properties expose a serialized user name as read-only; ThrowableEvents holds Action
 * callbacks for hand-off, hand-on and sling throw, which stay null until assigned.
 */
using System;
using UnityEngine;
namespace Assets.IntenseTPS.Scripts.Controllers.Humanoid.Gear.Throwable
{
    [System.Serializable]
    public class ThrowableAgentProps
    {
        [SerializeField]
        private string agentThrowableUserName;
        public string AgentThrowableUserName { get { return agentThrowableUserName; } }
    }

    public class ThrowableEvents
    {
        public Action OnHandOffThrowable;
        public Action OnHandOnThrowable;
        public Action OnThrowSlingThrowable;
    }
}
