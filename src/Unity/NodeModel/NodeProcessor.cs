using Valvalix.Models.NodeModel;
using UnityEngine;

namespace Valvalix.Unity.NodeModel
{
	public abstract class NodeProcessor : INodeProcessor<NodeTreeVisualizerContext>
	{
		public abstract bool TryProcessNode(Node node);
		public NodeTreeVisualizerContext context { get; set; }
	}

	/// <summary>
	/// INode here is a type parameter, not an interface, so ProcessNode&lt;TNode&gt; accepts only
	/// nodes that are also INode.
	/// </summary>
	public abstract class NodeProcessor<INode> : NodeProcessor, INodeProcessor<NodeTreeVisualizerContext, INode>
	{
		protected abstract void ProcessNode(INode node);
		public void ProcessNode<TNode>(TNode node) where TNode : Node, INode => ProcessNode((INode)node);

		/// <summary>
		/// Processes the node when it is an INode; any other node is left alone.
		/// </summary>
		public override bool TryProcessNode(Node node)
		{
			if (node is INode typedNode)
			{
				ProcessNode(typedNode);
				return true;
			}
			return false;
		}
	}
}
