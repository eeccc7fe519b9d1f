using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Valvalix.Unity.Graphing.Data
{
    /// <summary>
    /// A fixed-capacity buffer: Push adds the newest item and, when full, overwrites the oldest.
    /// Items are indexed and enumerated oldest first; Peek gives the newest, Pop removes the oldest.
    /// </summary>
    [Serializable]
    public class RingBuffer<T> : IEnumerable<T>
    {
        [SerializeField] private T[] m_Values;
        [SerializeField] private int m_Start;
        [SerializeField] private int m_Count;

        public RingBuffer(int capacity)
        {
            m_Values = new T[capacity];
        }

        public int count => m_Count;

        /// <summary>
        /// The storage array, in the order the items are stored: once the buffer has wrapped this
        /// is not oldest first.
        /// </summary>
        public T[] values => m_Values;

        public T this[int index]
        {
            get
            {
                if (index < 0 || index >= m_Count) throw new IndexOutOfRangeException();
                return m_Values[(m_Start + index) % m_Values.Length];
            }
        }

        public void Push(T item)
        {
            if (m_Count < m_Values.Length)
            {
                m_Values[(m_Start + m_Count) % m_Values.Length] = item;
                m_Count++;
            }
            else
            {
                m_Values[m_Start] = item;
                m_Start = (m_Start + 1) % m_Values.Length;
            }
        }

        public T Pop()
        {
            if (m_Count == 0) throw new InvalidOperationException("The buffer is empty.");
            var item = m_Values[m_Start];
            m_Values[m_Start] = default;
            m_Start = (m_Start + 1) % m_Values.Length;
            m_Count--;
            return item;
        }

        public T Peek()
        {
            if (m_Count == 0) throw new InvalidOperationException("The buffer is empty.");
            return this[m_Count - 1];
        }

        public IEnumerator<T> GetEnumerator()
        {
            for (int i = 0; i < m_Count; i++)
            {
                yield return this[i];
            }
        }

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
