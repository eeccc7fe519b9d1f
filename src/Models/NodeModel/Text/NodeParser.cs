/*
 * Turns a type key with raw property pairs into a Node by finding the factory registered under
 * that key and letting it create and fill the node.
 */
using System.Collections.Generic;

namespace Valvalix.Models.NodeModel.Text
{
    public class NodeParser : Parser<(string type, IEnumerable<(string key, string value)> properties), Node>
    {
        protected readonly NodeFactoryProvider m_NodeFactoryProvider;
        protected INodeFactory m_NodeFactory;

        public NodeParser(NodeFactoryProvider nodeFactoryProvider)
        {
            m_NodeFactoryProvider = nodeFactoryProvider;
        }

        /// <summary>
        /// Returns true whenever a factory exists, even if some properties failed; those failures
        /// arrive as the factory's errors and warnings through AddFrom. An unknown key gives false
        /// with one error.
        /// </summary>
        public override bool TryParse((string type, IEnumerable<(string key, string value)> properties) input)
        {
            Clear();

            if (m_NodeFactoryProvider.TryGetFactory(input.type, out var factory))
            {
                m_NodeFactory = factory;
                m_Output = factory.CreateNode(input.properties);

                AddFrom(m_NodeFactory);
                return true;
            }
            else
            {
                AddError($"Node factory not defined for key \"{input.type}\".");
                return false;
            }
        }

        public override void Clear()
        {
            base.Clear();
            m_NodeFactory = null;
        }
    }
}
