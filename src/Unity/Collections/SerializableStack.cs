using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Valvalix.Unity.Collections
{
    /// <summary>
    /// Stack&lt;T&gt; whose items are serialized through m_Elements, a hidden array, top first.
    /// </summary>
    [Serializable]
    public class SerializableStack<T> : Stack<T>, ISerializationCallbackReceiver
    {
        [SerializeField, HideInInspector]
        protected T[] m_Elements;
        void ISerializationCallbackReceiver.OnAfterDeserialize()
        {
            Clear();
            // The array holds the top first, so it is pushed from its end.
            for (int i = (m_Elements?.Length ?? 0) - 1; i >= 0; i--)
            {
                Push(m_Elements[i]);
            }
        }

        void ISerializationCallbackReceiver.OnBeforeSerialize()
        {
            m_Elements = ToArray();
        }

        public SerializableStack()
        {
        }

        /// <inheritdoc cref="Stack{T}(int)"/>
        public SerializableStack(int count) : base(count)
        {
                
        }        
    }
}
