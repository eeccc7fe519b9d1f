/*
 * Base for ScriptableObject tables that map a key to an asset, with a staging key field that
 * TryAdd inserts as a new entry.
 */
using Valvalix.Unity.Collections;

using System;

using UnityEngine;

namespace Valvalix.DeviceDashboard.UI
{
    /// <summary>
    /// The non-generic base lets calling code run TryAdd without knowing the key and value types.
    /// </summary>
    public abstract class AssetLibrary : ScriptableObject
    {
        // 0: Success
        // -1: Key is null
        // -2: Key already exists
        public abstract int TryAdd();
    }

    public abstract class AssetLibrary<TKey, TValue> : AssetLibrary
    {
        [Serializable]
        public class Assets : SerializableDictionary<TKey, TValue> { }

        [SerializeField] Assets m_Assets = new Assets();

        /// <summary>
        /// Staging key for TryAdd, hidden from the default Inspector and reset to default after a
        /// successful add.
        /// </summary>
        [SerializeField, HideInInspector] TKey m_KeyToAdd;

        public bool TryGetAsset(TKey key, out TValue asset)
        {
            return m_Assets.TryGetValue(key, out asset);
        }

        public override int TryAdd()
        {
            // For a non-nullable value-type key this comparison is always false, so only other
            // keys can return -1.
            if (m_KeyToAdd == null)
                return -1;

            if (m_Assets.ContainsKey(m_KeyToAdd))
                return -2;

            // New entries start with the value type's default, to be assigned afterward.
            m_Assets.Add(m_KeyToAdd, default);
            m_KeyToAdd = default;
            return 0;
        }
    }
}
