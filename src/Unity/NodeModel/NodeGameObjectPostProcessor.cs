using Valvalix.Models.NodeModel;
using UnityEngine;

namespace Valvalix.Unity.NodeModel
{
	/// <summary>
	/// A NodeGameObjectPostProcessor can be used in conjunction with a NodeGameObjectPreprocessor to alter or add components to a GameObject after a NodeTree has been fully processed.
	/// </summary>
	public abstract class NodeGameObjectPostProcessor<INode> : NodeProcessor<INode>
	{
		protected abstract void PostProcessNodeGameObject(INode node, GameObject gameObject);

		/// <summary>
		/// Looks up the GameObject made for this node; nodes that have none are logged and skipped,
		/// not thrown.
		/// </summary>
		protected override void ProcessNode(INode node)
		{
			if (context.TryGetGameObject(node as Node, out var gameObject))
			{
				PostProcessNodeGameObject(node, gameObject);
			}
			else
			{
				Debug.LogError($"Missing GameObject for {node.GetType().Name}.");
			}
		}
	}
}
