using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Valvalix.Unity.Collections
{
    /// <summary>
    /// Stack&lt;T&gt; that also carries m_Elements as a hidden serialized array, separate from the
    /// items held by the base stack.
    /// </summary>
    [Serializable]
    public class SerializableStack<T> : Stack<T>, ISerializationCallbackReceiver
    {
        [SerializeField, HideInInspector]
        protected T[] m_Elements;
        void ISerializationCallbackReceiver.OnAfterDeserialize()
        {
        }

        void ISerializationCallbackReceiver.OnBeforeSerialize()
        {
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
