/*
 * Appends a NameNode's value, in quotes, to the name of the parent of that node's GameObject.
 */
using Valvalix.Models.NodeModel;
using UnityEngine;

namespace Valvalix.Unity.NodeModel
{
	public class NameNodeParentGameObjectPostProcessor : NodeParentGameObjectPostProcessor<NameNode>
	{
		protected override void PostProcessNodeParentGameObject(NameNode node, GameObject parentGameObject)
		{
			if (!string.IsNullOrWhiteSpace(node.value))
			{
				// Only the first suffix adds a colon, so "Device" becomes "Device: \"Pump\"" and a
				// later suffix skips it.
				parentGameObject.name += (parentGameObject.name.Contains(":") ? "" : ":") + " \"" + node.value + "\"";
			}
		}
	}
}
