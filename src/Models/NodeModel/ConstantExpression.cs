/*
 * Marks a symbol-named expression as one that resolves from a context's constants rather than its
 * variables.
 */
namespace Valvalix.Models.NodeModel
{
    public class ConstantExpression : SymbolicExpression
    {
        public override ExpressionResolutionClass resolutionClass => ExpressionResolutionClass.Constant;

        public ConstantExpression(string symbol) : base(symbol) { }
    }
}
