using System;
using System.Collections.Generic;

namespace Valvalix.Unity.Collections
{
    /// <summary>
    /// Key-value map kept by an inner Dictionary; every member forwards to it, and the engine
    /// serializes its entries as two arrays, keys and values.
    /// </summary>
    [Serializable]
    public class SerializableDictionary<TKey, TValue>
        : SerializableMap<TKey, TValue, Dictionary<TKey, TValue>>
    {
        public SerializableDictionary()
            : base(new Dictionary<TKey, TValue>())
        {
        }
    }
}
