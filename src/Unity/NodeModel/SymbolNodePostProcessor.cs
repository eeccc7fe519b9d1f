/*
 * Appends a node's symbol to its own GameObject's name, so a GameObject named "Variable" becomes
 * "Variable: speed".
 */
using Valvalix.Models.NodeModel;
using UnityEngine;

namespace Valvalix.Unity.NodeModel
{
	public class SymbolNodePostProcessor : NodeGameObjectPostProcessor<ISymbolProperty>
	{
		protected override void PostProcessNodeGameObject(ISymbolProperty node, GameObject gameObject)
		{
			if (!string.IsNullOrWhiteSpace(node.symbol))
			{
				gameObject.name += (gameObject.name.Contains(":") ? "" : ":") + " " + node.symbol;
			}
		}
	}
}
