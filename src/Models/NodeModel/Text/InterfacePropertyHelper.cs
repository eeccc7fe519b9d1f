/*
 * Indexes the public instance properties of an interface type by lower-cased name, so property
 * names read from text match whatever their case and can be assigned on an object through
 * reflection.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace Valvalix.Models.NodeModel.Text
{
    public class InterfacePropertyHelper
    {
        readonly PropertyInfo[] m_Properties;
        readonly Dictionary<string, PropertyInfo> m_Lookup;

        public IEnumerable<KeyValuePair<string, PropertyInfo>> properties => m_Lookup;

        public InterfacePropertyHelper(Type type)
        {
            // On an interface, GetProperties returns only the properties it declares, not those of
            // interfaces it extends.
            if (!type.IsInterface)
            {
                throw new ArgumentException("Type argument was not an interface type.");
            }
            m_Properties = type.GetProperties(BindingFlags.Public | BindingFlags.Instance);
            m_Lookup = new Dictionary<string, PropertyInfo>();

            foreach (var p in m_Properties)
            {
                // Dictionary.Add throws ArgumentException when two properties differ only in case.
                m_Lookup.Add(p.Name.ToLowerInvariant(), p);
            }
        }

        /// <summary>
        /// Unlike the two methods below, this does not lower-case name, so the caller must pass a
        /// lower-case key.
        /// </summary>
        public bool TryGetPropertyInfo(string name, out PropertyInfo propertyInfo) 
            => m_Lookup.TryGetValue(name, out propertyInfo);

        public bool TryGetPropertyType(string name, out Type type)
        {
            if (m_Lookup.TryGetValue(name.ToLowerInvariant(), out var pi))
            {
                type = pi.PropertyType;
                return true;
            }
            else
            {
                type = null;
                return false;
            }
        }

        /// <summary>
        /// Returns false for an unknown name; SetValue throws if node does not implement the
        /// interface or value cannot be assigned to the property type.
        /// </summary>
        public bool TrySetProperty(object node, string name, object value)
        {
            if (m_Lookup.TryGetValue(name.ToLowerInvariant(), out var pi))
            {
                pi.SetValue(node, value);
                return true;
            }
            return false;
        }
    }

    public class InterfacePropertyHelper<INode> : InterfacePropertyHelper
    {
        public InterfacePropertyHelper() : base(typeof(INode)) { }
    }
}
