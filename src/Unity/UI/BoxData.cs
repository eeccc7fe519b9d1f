/*
 * A serializable, read-only group of three values of one type for fill, stroke and shadow; Box
 * pairs it with Images and BoxSprites with Sprites.
 */
using System;

using UnityEngine;

namespace Valvalix.Unity.UI
{
    [Serializable]
    public struct BoxData<T>
    {
        public BoxData(T fill, T stroke, T shadow)
        {
            m_Fill = fill;
            m_Stroke = stroke;
            m_Shadow = shadow;
        }

        public T fill => m_Fill;
        public T stroke => m_Stroke;
        public T shadow => m_Shadow;

        [SerializeField]
        private T m_Fill;
        [SerializeField]
        private T m_Stroke;
        [SerializeField]
        private T m_Shadow;
    }
}
