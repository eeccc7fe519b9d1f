/*
 * Caches one InterfacePropertyHelper per interface type, building PropertySetter<T> instances
 * either up front through AddHelper or on first request through reflection.
 */
using System;
using System.Collections.Generic;

namespace Valvalix.Models.NodeModel.Text
{
    public class InterfacePropertyHelperProvider
    {
        readonly Type[] m_HelperConstructorParamTypes;
        readonly object[] m_HelperConstructorArgs;
        readonly Dictionary<Type, InterfacePropertyHelper> m_Helpers;

        public InterfacePropertyHelperProvider()
        {
            m_HelperConstructorParamTypes = new Type[0];
            m_HelperConstructorArgs = new object[0];
            m_Helpers = new Dictionary<Type, InterfacePropertyHelper>();
        }

        public void AddHelper<T>()
        {
            // Dictionary.Add throws if a helper for T already exists, including one created
            // earlier on demand by GetHelper.
            m_Helpers.Add(typeof(T), new PropertySetter<T>());
        }

        public InterfacePropertyHelper GetHelper(Type type, bool createIfMissing = true)
        {
            // With createIfMissing false, a missing type yields null. Otherwise
            // PropertySetter<type> is built through its parameterless constructor; for a
            // non-interface type the base constructor throws, which Invoke wraps in a
            // TargetInvocationException.
            if(!m_Helpers.TryGetValue(type, out var helper) && createIfMissing)
            {
                helper = typeof(PropertySetter<>).MakeGenericType(type)
                    .GetConstructor(m_HelperConstructorParamTypes)
                    .Invoke(m_HelperConstructorArgs)
                    as InterfacePropertyHelper;
                m_Helpers.Add(type, helper);
            }
            return helper;
        }

        public InterfacePropertyHelper GetHelper<T>() => GetHelper(typeof(T));
    }
}
