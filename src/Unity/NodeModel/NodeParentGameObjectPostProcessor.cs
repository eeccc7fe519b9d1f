/*
 * Redirects post-processing from a node's own GameObject to its parent GameObject, for subclasses
 * that rename or change the parent.
 */
using Valvalix.Models.NodeModel;
using UnityEngine;

namespace Valvalix.Unity.NodeModel
{
	public abstract class NodeParentGameObjectPostProcessor<TNode> : NodeGameObjectPostProcessor<TNode>
		where TNode : Node
	{
		protected abstract void PostProcessNodeParentGameObject(TNode node, GameObject parentGameObject);

		protected override void PostProcessNodeGameObject(TNode node, GameObject gameObject)
		{
			// A GameObject with no parent is skipped, and the abstract method is not called.
			var parent = gameObject.transform.parent?.gameObject;
			if (parent != null)
			{
				PostProcessNodeParentGameObject(node, parent);
			}
		}
	}
}
