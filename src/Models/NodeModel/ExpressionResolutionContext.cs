/*
 * Holds named constants and variables, each stored with a declared type and a value, plus
 * per-variable watchers that are notified of accepted assignments. Define registers symbols, and
 * TryGetValue and TryGetType read them back by resolution class. SetVariableValue is the only path
 * here that changes a stored variable and fires its watcher. Constants and variables live in
 * separate dictionaries, so one symbol can exist in both. Clear empties all three stores together,
 * including every watcher and its callbacks.
 */
using System;
using System.Collections.Generic;

namespace Valvalix.Models.NodeModel
{
    public class ExpressionResolutionContext : IValueParseContextConsumer
    {
        private readonly Dictionary<string, (Type, object)> m_Constants;
        private readonly Dictionary<string, (Type, object)> m_Variables;
        private readonly Dictionary<string, Watcher> m_Watchers;

        public IValueParseContext valueParseContext { get; set; }

        public IEnumerable<string> constants => m_Constants.Keys;
        public IEnumerable<string> variables => m_Variables.Keys;

        public ExpressionResolutionContext()
        {
            m_Constants = new Dictionary<string, (Type, object)>();
            m_Variables = new Dictionary<string, (Type, object)>();
            m_Watchers = new Dictionary<string, Watcher>();
        }

        /// <summary>
        /// Routes a resolution class to its dictionary. Any class other than Constant or Variable
        /// throws ArgumentOutOfRangeException, so every lookup that goes through here rejects such
        /// classes the same way.
        /// </summary>
        private Dictionary<string, (Type, object)> GetDictionary(ExpressionResolutionClass resolutionClass)
        {
            switch (resolutionClass)
            {
                case ExpressionResolutionClass.Constant:
                    return m_Constants;
                case ExpressionResolutionClass.Variable:
                    return m_Variables;
                default:
                    throw new ArgumentOutOfRangeException(nameof(resolutionClass));
            }
        }

        public void Define(string symbol, Type type, object value, ExpressionResolutionClass resolution)
        {
            if(string.IsNullOrWhiteSpace(symbol))
            {
                throw new ArgumentException("Variable/constant name cannot be null, empty, or white space.");
            }
            if(type == null)
            {
                throw new ArgumentException("Variable/constant type constraint cannot be null.");
            }

            // Dictionary.Add throws on a symbol that is already defined in the same class, so
            // redefining a symbol needs Clear first. The value is not checked against the type
            // here.
            GetDictionary(resolution).Add(symbol, (type, value));
        }

        public bool TryGetValue(string symbol, ExpressionResolutionClass resolution, out object value)
        {
            if(GetDictionary(resolution).TryGetValue(symbol, out var tuple))
            {
                value = tuple.Item2;
                return true;
            }

            value = null;
            return false;
        }

        public bool TryGetType(string symbol, ExpressionResolutionClass resolution, out Type type)
        {
            if (GetDictionary(resolution).TryGetValue(symbol, out var tuple))
            {
                type = tuple.Item1;
                return true;
            }

            type = null;
            return false;
        }

        /// <summary>
        /// Creates the watcher on first use from the variable's declared type. Creation needs the
        /// variable to exist with a non-null value, and otherwise throws InvalidOperationException.
        /// </summary>
        public Watcher AddVariableWatch(string symbol, Action<object> callback)
        {
            if(!m_Watchers.TryGetValue(symbol, out var watcher))
            {
                if (m_Variables.TryGetValue(symbol, out var tuple) && tuple.Item2 != null)
                {
                    watcher = Watcher.Create(tuple.Item1);
                    m_Watchers.Add(symbol, watcher);
                }
                else
                {
                    throw new InvalidOperationException("The specified variable does not exist or has no value.");
                }
            }

            // Removing before adding keeps a single subscription: calling this twice with the same
            // delegate leaves it registered once.
            watcher.onSetValue -= callback;
            watcher.onSetValue += callback;

            return watcher;
        }

        /// <summary>
        /// Unlike the untyped overload, this creates a Watcher&lt;T&gt; even when the variable is
        /// not defined yet. An existing watcher is cast with as.
        /// </summary>
        public Watcher<T> AddVariableWatch<T>(string symbol, Action<T> callback)
        {
            Watcher<T> typedWatcher;

            if (m_Watchers.TryGetValue(symbol, out var watcher))
            {
                typedWatcher = watcher as Watcher<T>;
            }
            else
            {
                typedWatcher = new Watcher<T>();
                m_Watchers.Add(symbol, typedWatcher);
            }

            typedWatcher.onSetValue -= callback;
            typedWatcher.onSetValue += callback;

            return typedWatcher;
        }

        public bool TryGetVariableWatcher(string symbol, out Watcher watcher)
        {
            if(m_Watchers.TryGetValue(symbol, out watcher))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Returns true whenever any watcher is registered under the symbol. The out value is that
        /// watcher cast with as.
        /// </summary>
        public bool TryGetVariableWatcher<T>(string symbol, out Watcher<T> watcher)
        {
            if (m_Watchers.TryGetValue(symbol, out var untypedWatcher))
            {
                watcher = untypedWatcher as Watcher<T>;
                return true;
            }

            watcher = null;
            return false;
        }

        public void ClearVariableWatch(string symbol, Action<object> callback)
        {
            if(m_Watchers.TryGetValue(symbol, out var watcher))
            {
                watcher.onSetValue -= callback;
            }
        }
        public void ClearVariableWatch<T>(string symbol, Action<T> callback)
        {
            if (m_Watchers.TryGetValue(symbol, out var watcher))
            {
                (watcher as Watcher<T>).onSetValue -= callback;
            }
        }

        /// <summary>
        /// Stores a new value only when the variable is defined and its declared type accepts the
        /// value's runtime type, or when the value is null. Anything else is ignored without error.
        /// For example, a variable defined as typeof(double) rejects a boxed int 3, because double
        /// is not assignable from int.
        /// </summary>
        public void SetVariableValue(string symbol, object value)
        {
            if(m_Variables.TryGetValue(symbol, out var types))
            {
                if(value == null || types.Item1.IsAssignableFrom(value.GetType()))
                {
                    m_Variables[symbol] = (types.Item1, value);

                    // The watcher is notified after the store, so callbacks that read the context
                    // see the new value.
                    if (m_Watchers.TryGetValue(symbol, out var watcher))
                    {
                        watcher.Notify(value);
                    }
                }
            }
        }

        public void Clear()
        {
            m_Constants.Clear();
            m_Variables.Clear();
            m_Watchers.Clear();
        }
    }
}
