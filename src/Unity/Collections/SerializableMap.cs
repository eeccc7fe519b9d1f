/*
 * Unity's serializer cannot store a dictionary, so the entries are copied into two parallel arrays
 * before serializing and rebuilt from them after deserializing. The inner map is supplied by the
 * subclass, and each public member forwards to it through an interface cast.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Valvalix.Unity.Collections
{
    /// <summary>
    /// Key-value map kept by an inner map of type TMap; every member forwards to it, so its rules
    /// on null and duplicate keys apply, and the engine serializes its entries as two arrays, keys
    /// and values.
    /// </summary>
    [Serializable]
    public abstract class SerializableMap<TKey, TValue, TMap>
        : IDictionary<TKey, TValue>, ISerializationCallbackReceiver
        where TMap : IDictionary<TKey, TValue>
    {
        void ISerializationCallbackReceiver.OnAfterDeserialize()
        {
            // The map is cleared first, so after deserializing it holds exactly the stored pairs
            // and nothing from before.
            m_Map.Clear();
            // Pairs up to the shorter array; with 3 keys and 2 values only 2 entries come back and
            // the third key is dropped.
            for (int i = 0; i < Math.Min(m_SerializedKeys.Length, m_SerializedValues.Length); i++)
            {
                // The indexer is used instead of Add, so a repeated key does not throw; with keys
                // [a, a] and values [1, 2] the map ends with a = 2.
                m_Map[m_SerializedKeys[i]] = m_SerializedValues[i];
            }
        }
        void ISerializationCallbackReceiver.OnBeforeSerialize()
        {
            // Fresh arrays sized to the current count replace the old ones on each serialization.
            m_SerializedKeys = new TKey[m_Map.Count];
            m_SerializedValues = new TValue[m_Map.Count];
            // Keys and values are copied separately and paired by index, which relies on the inner
            // map yielding both in the same order.
            m_Map.Keys.CopyTo(m_SerializedKeys, 0);
            m_Map.Values.CopyTo(m_SerializedValues, 0);
        }

        /// <summary>
        /// No SerializeField here: the map itself is not saved, only rebuilt from the two arrays.
        /// </summary>
        protected TMap m_Map;

        [SerializeField, HideInInspector]
        private TKey[] m_SerializedKeys = new TKey[0];

        [SerializeField, HideInInspector]
        private TValue[] m_SerializedValues = new TValue[0];

        /// <summary>
        /// A null map leaves every forwarding member to throw on first use.
        /// </summary>
        protected SerializableMap(TMap map)
        {
            m_Map = map;
        }

        /// <summary>
        /// The interface cast lets forwarding work even when TMap implements these members
        /// explicitly.
        /// </summary>
        public virtual ICollection<TKey> Keys => ((IDictionary<TKey, TValue>)m_Map).Keys;

        public virtual ICollection<TValue> Values => ((IDictionary<TKey, TValue>)m_Map).Values;

        public virtual int Count => ((ICollection<KeyValuePair<TKey, TValue>>)m_Map).Count;

        public virtual bool IsReadOnly => ((ICollection<KeyValuePair<TKey, TValue>>)m_Map).IsReadOnly;

        public virtual TValue this[TKey key]
        {
            get => ((IDictionary<TKey, TValue>)m_Map)[key];
            set => ((IDictionary<TKey, TValue>)m_Map)[key] = value;
        }

        public virtual void Add(TKey key, TValue value)
        {
            ((IDictionary<TKey, TValue>)m_Map).Add(key, value);
        }

        public virtual bool ContainsKey(TKey key)
        {
            return ((IDictionary<TKey, TValue>)m_Map).ContainsKey(key);
        }

        public virtual bool Remove(TKey key)
        {
            return ((IDictionary<TKey, TValue>)m_Map).Remove(key);
        }

        public virtual bool TryGetValue(TKey key, out TValue value)
        {
            return ((IDictionary<TKey, TValue>)m_Map).TryGetValue(key, out value);
        }

        public virtual void Add(KeyValuePair<TKey, TValue> item)
        {
            ((ICollection<KeyValuePair<TKey, TValue>>)m_Map).Add(item);
        }

        public virtual void Clear()
        {
            ((ICollection<KeyValuePair<TKey, TValue>>)m_Map).Clear();
        }

        public virtual bool Contains(KeyValuePair<TKey, TValue> item)
        {
            return ((ICollection<KeyValuePair<TKey, TValue>>)m_Map).Contains(item);
        }

        public virtual void CopyTo(KeyValuePair<TKey, TValue>[] array, int arrayIndex)
        {
            ((ICollection<KeyValuePair<TKey, TValue>>)m_Map).CopyTo(array, arrayIndex);
        }

        public virtual bool Remove(KeyValuePair<TKey, TValue> item)
        {
            return ((ICollection<KeyValuePair<TKey, TValue>>)m_Map).Remove(item);
        }

        /// <summary>
        /// Yields pairs in the inner map's order; changing the map during enumeration throws.
        /// </summary>
        public virtual IEnumerator<KeyValuePair<TKey, TValue>> GetEnumerator()
        {
            return ((IEnumerable<KeyValuePair<TKey, TValue>>)m_Map).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return ((IEnumerable<KeyValuePair<TKey, TValue>>)m_Map).GetEnumerator();
        }
    }
}
