/*
 * Wraps a resolved value as a getter, an optional setter and an optional watcher, with flags
 * derived from which delegates were supplied. Reads, writes and change subscriptions check those
 * flags first. They throw InvalidOperationException when the expression is undefined, or when it
 * is read-only for writes and subscriptions.
 */
using System;

namespace Valvalix.Models.NodeModel
{
    public struct ResolvedExpression<T>
    {
        /// <summary>
        /// Calls the getter directly, skipping the undefined check that the value property
        /// performs.
        /// </summary>
        public static implicit operator T(ResolvedExpression<T> resolvedExpression)
        {
            return resolvedExpression.m_Getter();
        }

        private readonly Func<T> m_Getter;
        private readonly Action<T> m_Setter;
        private readonly Watcher<T> m_Watcher;

        public readonly bool isUndefined;
        public readonly bool isReadOnly;

        public T value
        {
            get
            {
                ThrowIfUndefined();
                return m_Getter();
            }
            set
            {
                ThrowIfUndefined();
                ThrowIfReadOnly();
                m_Setter(value);
            }
        }

        /// <summary>
        /// Subscribing needs a setter, so read-only accessors such as constants and literals cannot
        /// be watched.
        /// </summary>
        public event Action<T> onValueChanged
        {
            add
            {
                ThrowIfUndefined();
                ThrowIfReadOnly();
                m_Watcher.onSetValue += value;
            }
            remove
            {
                ThrowIfUndefined();
                ThrowIfReadOnly();
                m_Watcher.onSetValue -= value;
            }
        }

        public ResolvedExpression(Func<T> getter, Action<T> setter = null, Watcher<T> watcher = null)
        {
            m_Getter = getter;
            m_Setter = setter;
            m_Watcher = watcher;

            // A null getter marks the expression undefined and a null setter marks it read-only;
            // both flags are fixed at construction.
            isUndefined = getter == null;
            isReadOnly = setter == null;
        }

        private void ThrowIfUndefined()
        {
            if(isUndefined)
            {
                throw new InvalidOperationException("This expression is undefined.");
            }
        }

        private void ThrowIfReadOnly()
        {
            if(isReadOnly)
            {
                throw new InvalidOperationException("This expression is read-only.");
            }
        }
    }
}
