/*
 * Searches a node tree for a node of a given type that passes a test.
 */
using Valvalix.Models.NodeModel;
using System;
using UnityEngine;

namespace Valvalix.Unity.NodeModel
{
	public static class NodeTreeExtensions
	{
		public static bool TryGetNode<TNode>(this INodeTree tree, Func<TNode, bool> evaluator, out TNode node) where TNode : Node
		{
			TNode result = null;
			tree.TraverseNodes(n =>
			{
				if (n is TNode castedNode && evaluator(castedNode))
				{
					// Traversal does not stop at a match, so the last matching node visited wins.
					result = castedNode;
				}
			});
			return (node = result) != null;
		}
	}
}
