/*
 * Collects error and warning messages keyed by the time they were added, and exposes each list as
 * timestamp and message pairs in ascending time order. Subclasses add messages through the
 * protected helpers, merge another object's messages with AddFrom, and empty both lists with
 * Clear.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Valvalix.Models
{
    /// <summary>
    /// Reports error and warning messages.
    /// </summary>
    public class Faultable : IErrors, IWarnings
    {
        protected readonly SortedList<DateTime, string> m_Errors;
        protected readonly SortedList<DateTime, string> m_Warnings;

        public IEnumerable<(DateTime timestamp, string message)> errors => Enumerate(m_Errors);
        public IEnumerable<(DateTime timestamp, string message)> warnings => Enumerate(m_Warnings);

        public Faultable()
        {
            m_Errors = new SortedList<DateTime, string>();
            m_Warnings = new SortedList<DateTime, string>();
        }

        IEnumerable<(DateTime key, string message)> Enumerate(SortedList<DateTime, string> list)
            => list.Select(pair => (pair.Key, pair.Value));

        /// <summary>
        /// SortedList keys must be unique, so a second message with the same timestamp is appended
        /// to the existing one after a newline instead of making Add throw.
        /// </summary>
        void AddMessage(DateTime key, string message, SortedList<DateTime, string> messages)
        {
            if (messages.ContainsKey(key))
                messages[key] = messages[key] + "\n" + message;
            else
                messages.Add(key, message);
        }

        protected void AddError(string message)
            => AddMessage(DateTime.Now, message, m_Errors);

        protected void AddWarning(string message)
            => AddMessage(DateTime.Now, message, m_Warnings);

        /// <summary>
        /// Merged messages keep their source timestamps, so they interleave by time with this
        /// object's own messages.
        /// </summary>
        protected void AddFrom<TFaultable>(TFaultable faultable)
            where TFaultable : IWarnings, IErrors
        {
            foreach (var (key, message) in faultable.errors)
                AddMessage(key, message, m_Errors);

            foreach (var (key, message) in faultable.warnings)
                AddMessage(key, message, m_Warnings);
        }

        public virtual void Clear()
        {
            m_Errors.Clear();
            m_Warnings.Clear();
        }
    }
}
