using System;
using UnityEngine;

namespace Valvalix.Unity
{
    /// <summary>
    /// A serialized reference to an engine object seen through one of its interfaces.
    /// </summary>
    [Serializable]
    public struct ObjectReference<T> where T : class
    {
        [SerializeField] private UnityEngine.Object m_Object;

        /// <summary>
        /// The object as a <typeparamref name="T"/>, or null when it is none or destroyed.
        /// </summary>
        public T value
        {
            get => m_Object ? m_Object as T : null;
            set => m_Object = value as UnityEngine.Object;
        }
    }
}
