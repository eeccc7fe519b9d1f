/*
 * Wraps the given array without copying and exposes only reads, through IReadOnlyList.
 */
using System.Collections;
using System.Collections.Generic;

namespace Valvalix.HardwareAPI.Devices
{
    /// <summary>
    /// An array that can be read and not written.
    /// </summary>
    public readonly struct ReadOnlyArray<T> : IReadOnlyList<T>
    {
        readonly T[] m_Array;

        public ReadOnlyArray(T[] array)
        {
            m_Array = array;
        }

        public T this[int index] => m_Array[index];

        /// <summary>
        /// A null array, as in a default instance, counts and enumerates as empty.
        /// </summary>
        public int Count => m_Array?.Length ?? 0;

        public IEnumerator<T> GetEnumerator() => ((IEnumerable<T>)(m_Array ?? new T[0])).GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
