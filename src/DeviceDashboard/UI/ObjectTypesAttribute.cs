/*
 * Restricts a serialized object field to listed types: Accepts passes null, or any object whose
 * runtime type derives from or implements one of them. The constructor logs an error for each
 * listed type that is neither an interface nor a UnityEngine.Object type. It still stores every
 * listed type.
 */
using System;
using System.Linq;

using UnityEngine;

namespace Valvalix.DeviceDashboard.UI
{
    [AttributeUsage(AttributeTargets.Field)]
    public class ObjectTypesAttribute : PropertyAttribute
    {
        readonly Type[] m_Types;

        /// <summary>
        /// Exposed as a query over the array, so callers cannot cast back to the array and change
        /// it.
        /// </summary>
        public System.Collections.Generic.IEnumerable<Type> types =>
            from t in m_Types select t;

        public ObjectTypesAttribute(params Type[] types)
        {
            foreach (var type in types.Where(t => !t.IsInterface
                && !typeof(UnityEngine.Object).IsAssignableFrom(t)))
                Debug.LogError($"An ObjectTypes attribute was defined using the " +
                    $"type {type.Name}, but{type.Name} is not a derived type of " +
                    $"{nameof(UnityEngine)}.{nameof(UnityEngine.Object)} and is not an interface.");

            m_Types = types;
        }

        public bool Accepts<T>(T objectReferenceValue)
            where T : UnityEngine.Object
        {
            // T is a UnityEngine.Object, so Unity's overloaded == applies and a destroyed object
            // also counts as null; e.g. with types [IFoo], an object implementing IFoo passes and
            // others fail.
            return objectReferenceValue == null
                || (from t in m_Types where t.IsAssignableFrom(
                        objectReferenceValue.GetType())
                    select t).Any();
        }
    }
}
