using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Valvalix.Unity.Collections
{
    /// <summary>
    /// Key-value map kept in ascending key order by an inner SortedList using the default comparer
    /// of TKey; every member forwards to that list, so its rules on null and duplicate keys apply.
    /// </summary>
    [Serializable]
    public class SerializableSortedList<TKey, TValue>
        : IDictionary<TKey, TValue>, ISerializationCallbackReceiver
    {
        void ISerializationCallbackReceiver.OnAfterDeserialize()
        {
            m_List.Clear();
            for (int i = 0; i < Math.Min(m_SerializedKeys.Length, m_SerializedValues.Length); i++)
            {
                m_List[m_SerializedKeys[i]] = m_SerializedValues[i];
            }
        }
        void ISerializationCallbackReceiver.OnBeforeSerialize()
        {
            m_SerializedKeys = new TKey[m_List.Count];
            m_SerializedValues = new TValue[m_List.Count];
            m_List.Keys.CopyTo(m_SerializedKeys, 0);
            m_List.Values.CopyTo(m_SerializedValues, 0);
        }

        protected SortedList<TKey, TValue> m_List = new SortedList<TKey, TValue>();

        [SerializeField, HideInInspector]
        private TKey[] m_SerializedKeys = new TKey[0];

        [SerializeField, HideInInspector]
        private TValue[] m_SerializedValues = new TValue[0];

        public SerializableSortedList()
        {
            m_List = new SortedList<TKey, TValue>();
        }

        /// <summary>
        /// Capacity only pre-sizes the inner list, which still grows past it; a negative value
        /// throws.
        /// </summary>
        public SerializableSortedList(int capacity)
        {
            m_List = new SortedList<TKey, TValue>(capacity);
        }

        public virtual ICollection<TKey> Keys => ((IDictionary<TKey, TValue>)m_List).Keys;

        public virtual ICollection<TValue> Values => ((IDictionary<TKey, TValue>)m_List).Values;

        public virtual int Count => ((ICollection<KeyValuePair<TKey, TValue>>)m_List).Count;

        public virtual bool IsReadOnly => ((ICollection<KeyValuePair<TKey, TValue>>)m_List).IsReadOnly;

        /// <summary>
        /// Reading a missing key throws KeyNotFoundException, while assigning adds the key or
        /// replaces its value.
        /// </summary>
        public virtual TValue this[TKey key]
        {
            get => ((IDictionary<TKey, TValue>)m_List)[key];
            set => ((IDictionary<TKey, TValue>)m_List)[key] = value;
        }

        /// <summary>
        /// Throws ArgumentException if the key already exists; use the indexer to overwrite.
        /// </summary>
        public virtual void Add(TKey key, TValue value)
        {
            ((IDictionary<TKey, TValue>)m_List).Add(key, value);
        }

        public virtual bool ContainsKey(TKey key)
        {
            return ((IDictionary<TKey, TValue>)m_List).ContainsKey(key);
        }

        public virtual bool Remove(TKey key)
        {
            return ((IDictionary<TKey, TValue>)m_List).Remove(key);
        }

        public virtual bool TryGetValue(TKey key, out TValue value)
        {
            return ((IDictionary<TKey, TValue>)m_List).TryGetValue(key, out value);
        }

        public virtual void Add(KeyValuePair<TKey, TValue> item)
        {
            ((ICollection<KeyValuePair<TKey, TValue>>)m_List).Add(item);
        }

        public virtual void Clear()
        {
            ((ICollection<KeyValuePair<TKey, TValue>>)m_List).Clear();
        }

        /// <summary>
        /// A pair matches only when the key exists and its stored value equals the given value.
        /// </summary>
        public virtual bool Contains(KeyValuePair<TKey, TValue> item)
        {
            return ((ICollection<KeyValuePair<TKey, TValue>>)m_List).Contains(item);
        }

        public virtual void CopyTo(KeyValuePair<TKey, TValue>[] array, int arrayIndex)
        {
            ((ICollection<KeyValuePair<TKey, TValue>>)m_List).CopyTo(array, arrayIndex);
        }

        public virtual bool Remove(KeyValuePair<TKey, TValue> item)
        {
            return ((ICollection<KeyValuePair<TKey, TValue>>)m_List).Remove(item);
        }

        /// <summary>
        /// Yields pairs in ascending key order; changing the list during enumeration throws.
        /// </summary>
        public virtual IEnumerator<KeyValuePair<TKey, TValue>> GetEnumerator()
        {
            return ((IEnumerable<KeyValuePair<TKey, TValue>>)m_List).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return ((IEnumerable<KeyValuePair<TKey, TValue>>)m_List).GetEnumerator();
        }
    }
}
