/*
 * Defines a node's symbol in the shared expression resolution context: the node's type picks a
 * value parser, its string value is parsed, and the result is registered under the resolution
 * class given to the constructor.
 */
using Valvalix.Models.NodeModel;
using UnityEngine;

namespace Valvalix.Unity.NodeModel
{
	public class SymbolDefinitionNodeProcessor<TNode> : NodeProcessor<TNode>
		where TNode : Node, IValueNode<string>, ISymbolProperty, ITypeProperty
	{
		private ExpressionResolutionClass m_Resolution;

		public SymbolDefinitionNodeProcessor(ExpressionResolutionClass resolution) => m_Resolution = resolution;

		protected override void ProcessNode(TNode node)
		{
			if (context.expressionResolutionContext.valueParseContext.parserProvider.TryGetParser(node.type, out var parser))
			{
				if (parser.TryParse(node.value))
				{
					context.expressionResolutionContext.Define(node.symbol, node.type, parser.output, m_Resolution);
				}
				else
				{
					// Parse and type failures are logged, and the symbol is left undefined.
					Debug.LogError($"Failed to parse \"{node.type}\" value \"{node.value}\" on {typeof(TNode).Name}: \"{node.symbol}\"");
				}
			}
			else
			{
				Debug.LogError($"Unsupported type \"{node.type}\" on {typeof(TNode).Name}: \"{node.symbol}\"");
			}
		}
	}
}
