/*
 * Builds NodeFactory<TNode> instances that share one value-parser provider and one
 * interface-property helper provider, and registers each one in destination under a name.
 * destination must be set, through the three-argument constructor or the property, before
 * BuildDefaultFactory is called.
 */
using System;

namespace Valvalix.Models.NodeModel.Text
{
    public class DefaultNodeFactoryFactory
    {
        private readonly InterfacePropertyHelperProvider m_InterfacePropertyHelperProvider;
        private readonly ParserProvider<string> m_PropertyValueParserProvider;

        public NodeFactoryProvider destination { get; set; }

        public DefaultNodeFactoryFactory(
            ParserProvider<string> propertyValueParserProvider,
            InterfacePropertyHelperProvider interfacePropertyHelperProvider)
        {
            m_PropertyValueParserProvider = propertyValueParserProvider;
            m_InterfacePropertyHelperProvider = interfacePropertyHelperProvider;
        }

        public DefaultNodeFactoryFactory(
            ParserProvider<string> propertyValueParserProvider,
            InterfacePropertyHelperProvider interfacePropertyHelperProvider,
            NodeFactoryProvider destination) : this(propertyValueParserProvider, interfacePropertyHelperProvider)
        {
            this.destination = destination;
        }

        public void BuildDefaultFactory<TNode>(string name) where TNode : Node
        {
            destination.AddFactory(name, new NodeFactory<TNode>(m_PropertyValueParserProvider, m_InterfacePropertyHelperProvider));
        }

        public void BuildDefaultFactory<TNode>() where TNode : Node
        {
            // The default name is the class name with every "Node" removed, e.g. PassiveJointNode
            // becomes PassiveJoint; Replace removes each occurrence, not only a trailing one.
            BuildDefaultFactory<TNode>(typeof(TNode).Name.Replace($"{nameof(Node)}", ""));
        }
    }
}
