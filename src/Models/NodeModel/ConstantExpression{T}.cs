/*
 * Typed counterpart of the constant expression: a symbol for a value type that resolves as a
 * constant.
 */
namespace Valvalix.Models.NodeModel
{
    public class ConstantExpression<T> : SymbolicExpression<T> where T : struct
    {
        public override ExpressionResolutionClass resolutionClass => ExpressionResolutionClass.Constant;

        public ConstantExpression(string symbol) : base(symbol) { }
    }
}
