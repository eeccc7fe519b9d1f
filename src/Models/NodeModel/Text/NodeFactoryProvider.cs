/*
 * Maps node type keys, the JSON property names or XML element names, to node factories; keys match
 * case-sensitively, and adding a key twice throws.
 */
using System.Collections.Generic;

namespace Valvalix.Models.NodeModel.Text
{
    public class NodeFactoryProvider
    {
        readonly Dictionary<string, INodeFactory> m_Factories;

        public NodeFactoryProvider()
        {
            m_Factories = new Dictionary<string, INodeFactory>();
        }

        public void AddFactory(string name, INodeFactory factory)
        {
            m_Factories.Add(name, factory);
        }

        public bool TryGetFactory(string name, out INodeFactory factory) => m_Factories.TryGetValue(name, out factory);
    }
}
