using System.Collections.Generic;

namespace Assets.IntenseTPS.Scripts.AI
{
    /// <summary>
    /// A set of facts keyed by AIWorldKeys. Values are compared with object.Equals, so boxed bools,
    /// enums, null and mem info references all compare by value or reference as they should.
    /// </summary>
    public class AIWorldState
    {
        public Dictionary<string, object> conditions { get; private set; }

        public AIWorldState()
        {
            conditions = new Dictionary<string, object>();
        }

        public void Add(string key, object value)
        {
            conditions.Add(key, value);
        }

        /// <summary>
        /// Changes the value of a key that is already in the state. A missing key stays missing.
        /// </summary>
        public void SetKey(string key, object value)
        {
            if (conditions.ContainsKey(key))
                conditions[key] = value;
        }

        public void SetOrAddKey(string key, object value)
        {
            conditions[key] = value;
        }

        /// <summary>
        /// False when the key is missing.
        /// </summary>
        public bool CompareKey(string key, object value)
        {
            object current;
            return conditions.TryGetValue(key, out current) && Equals(current, value);
        }

        public bool ContainsKey(string key)
        {
            return conditions.ContainsKey(key);
        }

        public void RemoveKeyIfExists(string key)
        {
            conditions.Remove(key);
        }

        /// <summary>
        /// Writes every fact of source into target, replacing the values target already has.
        /// </summary>
        public static void OverrideCombine(AIWorldState source, AIWorldState target)
        {
            foreach (var item in source.conditions)
                target.conditions[item.Key] = item.Value;
        }
    }
}
