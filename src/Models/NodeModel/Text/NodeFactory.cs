using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Valvalix.Models.NodeModel.Text
{
    /// <summary>
    /// A factory for building nodes defined by a parameterless constructor.
    /// </summary>
    /// <typeparam name="TNode">The type of node to be built by this factory.</typeparam>
    public class NodeFactory<TNode> : Faultable, INodeFactory<TNode> where TNode : Node
    {
        protected readonly Type m_NodeType;
        protected readonly Type[] m_NodeTypeInterfaceTypes;
        readonly ConstructorInfo m_NodeConstructor;
        readonly object[] m_NodeConstructorArgs;
        protected readonly ParserProvider<string> m_PropertyValueParserProvider;
        protected readonly Dictionary<string, PropertyInfo> m_PropertyInfoLookup;

        /// <summary>
        /// Creates a new node factory and reads type information from <typeparamref name="TNode"/>.
        /// </summary>
        /// <param name="propertyValueParserProvider">The provider to use when looking up properity value parsers.</param>
        /// <param name="interfacePropertyHelperProvider">The provider to use when looking up property setters for interfaces used by <typeparamref name="TNode"/>.</param>
        public NodeFactory(ParserProvider<string> propertyValueParserProvider, InterfacePropertyHelperProvider interfacePropertyHelperProvider)
        {
            m_NodeType = typeof(TNode);

            m_NodeTypeInterfaceTypes = m_NodeType.GetInterfaces();

            // Null if TNode has no public parameterless constructor; CreateNode would then throw.
            m_NodeConstructor = m_NodeType.GetConstructor(Type.EmptyTypes);
            m_NodeConstructorArgs = new object[0];
            m_PropertyValueParserProvider = propertyValueParserProvider;
            m_PropertyInfoLookup = new Dictionary<string, PropertyInfo>();

            BuildPropertyInfoLookup(interfacePropertyHelperProvider);
        }

        void BuildPropertyInfoLookup(InterfacePropertyHelperProvider interfacePropertyInfoProvider)
        {
            foreach (var type in m_NodeTypeInterfaceTypes)
            {
                foreach (var p in interfacePropertyInfoProvider.GetHelper(type).properties)
                {
                    // Two interfaces declaring a property with the same lower-cased name make Add
                    // throw.
                    m_PropertyInfoLookup.Add(p.Key, p.Value);
                }
            }
        }

        /// <summary>
        /// Produces a new instance of <typeparamref name="TNode"/> using the values in <paramref name="properties"/>.
        /// </summary>
        /// <param name="properties">A list of name/value pairs to be assigned to properties of the new node.</param>
        /// <returns>The newly created node.</returns>
        public TNode CreateNode(IEnumerable<(string key, string value)> properties)
        {
            // Clearing first means errors and warnings cover only the node currently being
            // created.
            Clear();

            TNode node = m_NodeConstructor.Invoke(m_NodeConstructorArgs) as TNode;

            foreach (var (key, value) in properties)
            {
                // Keys are matched against lower-case names, whatever their case.
                if(m_PropertyInfoLookup.TryGetValue(key.ToLowerInvariant(), out var propertyInfo))
                {
                    var propertyType = propertyInfo.PropertyType;

                    if (m_PropertyValueParserProvider.TryGetParser(propertyType, out var propertyValueParser))
                    {
                        // A property whose value fails to parse keeps its default, and the node is
                        // still returned.
                        if (propertyValueParser.TryParse(value))
                        {
                            propertyInfo.SetValue(node, propertyValueParser.output);
                        }
                        else
                        {
                            AddError($"{propertyValueParser.GetType().Name} failed to parse property value \"{value}\" for property \"{key}\" of type {propertyInfo.PropertyType} declared by {propertyInfo.DeclaringType.FullName}. ({m_NodeType.FullName})");
                        }
                    }
                    else
                    {
                        AddError($"Parser not found for property \"{key}\" of type {propertyInfo.PropertyType} declared by {propertyInfo.DeclaringType.FullName}. ({m_NodeType.FullName}");
                    }
                }
                else
                {
                    // An unknown key is only a warning; the node is still built.
                    AddWarning($"\"{key}\" is not a valid property name for a node of type {m_NodeType.FullName}.");
                }
            }

            return node;
        }

        Node INodeFactory.CreateNode(IEnumerable<(string key, string value)> properties) => CreateNode(properties);
    }
}
