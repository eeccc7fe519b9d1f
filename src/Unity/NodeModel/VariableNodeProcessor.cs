/*
 * Defines the symbol of each VariableNode in the context as a Variable-class value.
 */
using Valvalix.Models.NodeModel;

namespace Valvalix.Unity.NodeModel
{
	public class VariableNodeProcessor : SymbolDefinitionNodeProcessor<VariableNode>
	{
		public VariableNodeProcessor() : base(ExpressionResolutionClass.Variable) { }
	}
}
