using System.Collections.Generic;

namespace Assets.IntenseTPS.Scripts.Common
{
    /// <summary>
    /// Keyed, prioritised overrides over a default value. A lower priority number wins, and between
    /// equal priorities the latest override wins. Layers runs from the default (weakest) to the
    /// winner, so LastValue is the winner, or the default when nothing is left.
    /// </summary>
    public class LayersWithDefValue<T>
    {
        public class Layer<TL>
        {
            public string Key { get; private set; }
            public short Priority { get; private set; }
            public TL Value { get; private set; }

            public Layer(string _key, short _priority, TL _value)
            {
                Key = _key;
                Priority = _priority;
                Value = _value;
            }
        }

        private readonly List<Layer<T>> layers = new List<Layer<T>>();

        public LayersWithDefValue(T _defaultValue)
        {
            layers.Add(new Layer<T>(null, short.MaxValue, _defaultValue));
        }

        public IEnumerable<Layer<T>> Layers
        {
            get
            {
                return layers;
            }
        }

        public T LastValue
        {
            get
            {
                return layers[layers.Count - 1].Value;
            }
        }

        public bool Contains(string _key)
        {
            return IndexOf(_key) > 0;
        }

        public bool ContainsPriority(short _priority)
        {
            for (int i = 1; i < layers.Count; i++)
            {
                if (layers[i].Priority == _priority)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// An override under a key that is already present replaces it.
        /// </summary>
        public void Override(string _key, short _priority, T _value)
        {
            Release(_key);
            int index = 1;
            while (index < layers.Count && layers[index].Priority >= _priority)
            {
                index++;
            }
            layers.Insert(index, new Layer<T>(_key, _priority, _value));
        }

        /// <summary>
        /// An unknown key does nothing; the default is never released.
        /// </summary>
        public void Release(string _key)
        {
            int index = IndexOf(_key);
            if (index > 0)
            {
                layers.RemoveAt(index);
            }
        }

        private int IndexOf(string _key)
        {
            for (int i = 1; i < layers.Count; i++)
            {
                if (layers[i].Key == _key)
                {
                    return i;
                }
            }
            return -1;
        }
    }
}
