using Assets.IntenseTPS.Scripts.Common;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using UnityEngine;

namespace Assets.IntenseTPS.Scripts.AI
{
    /// <summary>
    /// An agent's store of mem infos, and its link to the friends of its faction. Infos added join
    /// Items, and messages sent to an agent reach its message handler, at its next Update.
    /// </summary>
    [Serializable]
    public class AIMemory
    {
        // Every initialized memory that is still alive, friends found by faction from here.
        private static List<AIMemory> memories = new List<AIMemory>();

        private List<AIMemInfo> items = new List<AIMemInfo>();
        private List<AIMemInfo> added = new List<AIMemInfo>();
        private List<AIMemory> friends = new List<AIMemory>();
        private Queue<IAIMessage> messages = new Queue<IAIMessage>();
        private IAIMessageHandler handler;
        private GameObject owner;
        private Faction faction;

        public IEnumerable<AIMemInfo> Items { get { return items.AsReadOnly(); } }

        /// <summary>
        /// Memories of the other living agents of the same faction.
        /// </summary>
        public ReadOnlyCollection<AIMemory> Friends { get { return friends.AsReadOnly(); } }

        /// <summary>
        /// Registers this memory as a friend of every living agent of the same faction. Memories
        /// whose owner has been destroyed are forgotten here.
        /// </summary>
        public void Init(IAIMessageHandler _handler, GameObject _owner, Faction _faction)
        {
            handler = _handler;
            owner = _owner;
            faction = _faction;

            memories.RemoveAll(x => !x.owner);
            foreach (var memory in memories)
            {
                memory.friends.RemoveAll(x => !x.owner);
                if (memory.faction == faction)
                {
                    memory.friends.Add(this);
                    friends.Add(memory);
                }
            }
            memories.Add(this);
        }

        /// <summary>
        /// Adds the infos added since the last update to Items, then hands the messages received
        /// since then to the handler, oldest first.
        /// </summary>
        public void Update()
        {
            items.AddRange(added);
            added.Clear();
            while (messages.Count > 0)
                messages.Dequeue().DispatchToProcessMessage(handler);
        }

        public void OnAgentDead()
        {
            memories.Remove(this);
            foreach (var friend in friends)
                friend.friends.Remove(this);
            friends.Clear();
            messages.Clear();
            items.Clear();
            added.Clear();
        }

        public void Add(AIMemInfo info)
        {
            added.Add(info);
        }

        public void Remove(AIMemInfo info)
        {
            items.Remove(info);
            added.Remove(info);
        }

        public void Remove(IEnumerable<AIMemInfo> infos)
        {
            foreach (var info in infos)
                Remove(info);
        }

        /// <summary>
        /// The info of that type with the highest confidence, or null.
        /// </summary>
        public T GetHighestOverall<T>() where T : AIMemInfo
        {
            return items.OfType<T>().OrderByDescending(x => x.Confidence).FirstOrDefault();
        }

        public void BroadcastMessageToListener(IAIMessage message, AIMemory listener)
        {
            listener.messages.Enqueue(message);
        }

        public void BroadcastMessageToListeners(IAIMessage message)
        {
            foreach (var friend in friends)
                BroadcastMessageToListener(message, friend);
        }

        /// <summary>
        /// True for an agent of the same faction, also when go is one of its child colliders.
        /// </summary>
        public bool IsFriend(GameObject go)
        {
            AgentHealth health = go.GetComponentInParent<AgentHealth>();
            return health && health.faction == faction;
        }
    }
}
