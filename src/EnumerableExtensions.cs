/*
 * Returns the element whose selected key is smallest, walking the sequence once and calling the
 * selector once per element. The two-argument overload passes a null comparer, which falls back to
 * the default comparer for the key type.
 */
using System;
using System.Collections.Generic;

namespace Valvalix
{
    public static class EnumerableExtensions
    {
        public static TSource MinBy<TSource, TKey>(this IEnumerable<TSource> source, Func<TSource, TKey> selector)
        {
            return source.MinBy(selector, null);
        }

        public static TSource MinBy<TSource, TKey>(this IEnumerable<TSource> source, Func<TSource, TKey> selector, IComparer<TKey> comparer)
        {
            if (source == null) throw new ArgumentNullException("source");
            if (selector == null) throw new ArgumentNullException("selector");

            comparer ??= Comparer<TKey>.Default;

            using var sourceIterator = source.GetEnumerator();

            // With no first element there is no minimum to return, so an empty sequence throws.
            if (!sourceIterator.MoveNext())
            {
                throw new InvalidOperationException("Sequence contains no elements");
            }

            var min = sourceIterator.Current;
            var minKey = selector(min);

            while (sourceIterator.MoveNext())
            {
                var candidate = sourceIterator.Current;
                var candidateProjected = selector(candidate);

                // Strict less-than keeps the earliest minimum on ties: keys 3, 1, 1 return the
                // second element, not the third.
                if (comparer.Compare(candidateProjected, minKey) < 0)
                {
                    min = candidate;
                    minKey = candidateProjected;
                }
            }

            return min;
        }
    }
}
