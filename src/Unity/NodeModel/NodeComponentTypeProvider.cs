/*
 * Maps node types to the NodeComponent type that should be attached for them; entries are added
 * before lookups.
 */
using Valvalix.Models.NodeModel;
using System;
using System.Collections.Generic;

namespace Valvalix.Unity.NodeModel
{
	public class NodeComponentTypeProvider
	{
		private readonly Dictionary<Type, Type> m_NodeComponentTypes;
		public NodeComponentTypeProvider() => m_NodeComponentTypes = new Dictionary<Type, Type>();
		/// <summary>
		/// Dictionary.Add throws ArgumentException when the same node type is registered twice.
		/// </summary>
		public void AddNodeComponentType<TNode>(Type nodeComponentType) where TNode : Node => m_NodeComponentTypes.Add(typeof(TNode), nodeComponentType);
		public void AddNodeComponentType<TNode, TNodeComponent>() where TNode : Node where TNodeComponent : NodeComponent<TNode> => AddNodeComponentType<TNode>(typeof(TNodeComponent));
		/// <summary>
		/// Lookup uses the node's exact runtime type, so a subclass of a registered node type finds
		/// no entry.
		/// </summary>
		public bool TryGetNodeComponentType(Node node, out Type type) => m_NodeComponentTypes.TryGetValue(node.GetType(), out type);
	}
}
