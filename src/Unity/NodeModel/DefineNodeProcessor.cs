/*
 * Processes DefineNode symbol definitions, resolving them with the Constant resolution class.
 */
using Valvalix.Models.NodeModel;

namespace Valvalix.Unity.NodeModel
{
    public class DefineNodeProcessor : SymbolDefinitionNodeProcessor<DefineNode>
    {
        public DefineNodeProcessor() : base(ExpressionResolutionClass.Constant)
        {
        }
    }
}
