/*
 * Hands SerializableMap a new SortedList, which keeps entries ordered by key; the constructors
 * differ only in initial capacity.
 */
using System;
using System.Collections.Generic;

namespace Valvalix.Unity.Collections
{
    [Serializable]
    public class SerializableSortedList<TKey, TValue>
        : SerializableMap<TKey, TValue, SortedList<TKey, TValue>>
    {
        public SerializableSortedList()
            : base(new SortedList<TKey, TValue>())
        {
        }

        /// <summary>
        /// A negative capacity makes the SortedList constructor throw ArgumentOutOfRangeException.
        /// </summary>
        public SerializableSortedList(int capacity)
            : base(new SortedList<TKey, TValue>(capacity))
        {
        }
    }
}
