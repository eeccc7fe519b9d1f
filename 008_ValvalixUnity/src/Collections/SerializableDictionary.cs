using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Valvalix.Unity.Collections
{
    /// <summary>
    /// Key-value map kept by an inner Dictionary; every member forwards to it, and the engine
    /// serializes its entries as two arrays, keys and values.
    /// </summary>
    [Serializable]
    public class SerializableDictionary<TKey, TValue>
        : IDictionary<TKey, TValue>, ISerializationCallbackReceiver
    {
        void ISerializationCallbackReceiver.OnAfterDeserialize()
        {
            m_Dictionary.Clear();
            for (int i = 0; i < Math.Min(m_SerializedKeys.Length, m_SerializedValues.Length); i++)
            {
                m_Dictionary[m_SerializedKeys[i]] = m_SerializedValues[i];
            }
        }
        void ISerializationCallbackReceiver.OnBeforeSerialize()
        {
            m_SerializedKeys = new TKey[m_Dictionary.Count];
            m_SerializedValues = new TValue[m_Dictionary.Count];
            m_Dictionary.Keys.CopyTo(m_SerializedKeys, 0);
            m_Dictionary.Values.CopyTo(m_SerializedValues, 0);
        }

        protected Dictionary<TKey, TValue> m_Dictionary = new Dictionary<TKey, TValue>();

        [SerializeField, HideInInspector]
        private TKey[] m_SerializedKeys = new TKey[0];

        [SerializeField, HideInInspector]
        private TValue[] m_SerializedValues = new TValue[0];

        public SerializableDictionary()
        {
            m_Dictionary = new Dictionary<TKey, TValue>();
        }

        /// <summary>
        /// Capacity only pre-sizes the inner list, which still grows past it; a negative value
        /// throws.
        /// </summary>
        public SerializableDictionary(int capacity)
        {
            m_Dictionary = new Dictionary<TKey, TValue>(capacity);
        }

        public virtual ICollection<TKey> Keys => ((IDictionary<TKey, TValue>)m_Dictionary).Keys;

        public virtual ICollection<TValue> Values => ((IDictionary<TKey, TValue>)m_Dictionary).Values;

        public virtual int Count => ((ICollection<KeyValuePair<TKey, TValue>>)m_Dictionary).Count;

        public virtual bool IsReadOnly => ((ICollection<KeyValuePair<TKey, TValue>>)m_Dictionary).IsReadOnly;

        /// <summary>
        /// Reading a missing key throws KeyNotFoundException, while assigning adds the key or
        /// replaces its value.
        /// </summary>
        public virtual TValue this[TKey key]
        {
            get => ((IDictionary<TKey, TValue>)m_Dictionary)[key];
            set => ((IDictionary<TKey, TValue>)m_Dictionary)[key] = value;
        }

        /// <summary>
        /// Throws ArgumentException if the key already exists; use the indexer to overwrite.
        /// </summary>
        public virtual void Add(TKey key, TValue value)
        {
            ((IDictionary<TKey, TValue>)m_Dictionary).Add(key, value);
        }

        public virtual bool ContainsKey(TKey key)
        {
            return ((IDictionary<TKey, TValue>)m_Dictionary).ContainsKey(key);
        }

        public virtual bool Remove(TKey key)
        {
            return ((IDictionary<TKey, TValue>)m_Dictionary).Remove(key);
        }

        public virtual bool TryGetValue(TKey key, out TValue value)
        {
            return ((IDictionary<TKey, TValue>)m_Dictionary).TryGetValue(key, out value);
        }

        public virtual void Add(KeyValuePair<TKey, TValue> item)
        {
            ((ICollection<KeyValuePair<TKey, TValue>>)m_Dictionary).Add(item);
        }

        public virtual void Clear()
        {
            ((ICollection<KeyValuePair<TKey, TValue>>)m_Dictionary).Clear();
        }

        /// <summary>
        /// A pair matches only when the key exists and its stored value equals the given value.
        /// </summary>
        public virtual bool Contains(KeyValuePair<TKey, TValue> item)
        {
            return ((ICollection<KeyValuePair<TKey, TValue>>)m_Dictionary).Contains(item);
        }

        public virtual void CopyTo(KeyValuePair<TKey, TValue>[] array, int arrayIndex)
        {
            ((ICollection<KeyValuePair<TKey, TValue>>)m_Dictionary).CopyTo(array, arrayIndex);
        }

        public virtual bool Remove(KeyValuePair<TKey, TValue> item)
        {
            return ((ICollection<KeyValuePair<TKey, TValue>>)m_Dictionary).Remove(item);
        }

        /// <summary>
        /// Yields pairs in ascending key order; changing the list during enumeration throws.
        /// </summary>
        public virtual IEnumerator<KeyValuePair<TKey, TValue>> GetEnumerator()
        {
            return ((IEnumerable<KeyValuePair<TKey, TValue>>)m_Dictionary).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return ((IEnumerable<KeyValuePair<TKey, TValue>>)m_Dictionary).GetEnumerator();
        }
    }
}
