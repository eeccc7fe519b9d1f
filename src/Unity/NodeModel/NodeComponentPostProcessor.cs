/*
 * Lets subclasses work on a node's typed NodeComponent: the GameObject of each matching node is
 * looked up and its TNodeComponent is passed to PostProcessNodeComponent.
 */
using Valvalix.Models.NodeModel;
using UnityEngine;

namespace Valvalix.Unity.NodeModel
{
	public abstract class NodeComponentPostProcessor<TNode, TNodeComponent> : NodeGameObjectPostProcessor<TNode>
		where TNode : Node
		where TNodeComponent : NodeComponent<TNode>
	{
		protected abstract void PostProcessNodeComponent(TNode node, TNodeComponent component);

		protected override void PostProcessNodeGameObject(TNode node, GameObject gameObject)
		{
			// GetComponent gives null when no TNodeComponent is attached, and that null is passed
			// on.
			var nodeComponent = gameObject.GetComponent<TNodeComponent>();
			PostProcessNodeComponent(node, nodeComponent);
		}
	}
}
