/*
 * Expressions named by a symbol that report Variable as their resolution class, in an untyped form
 * and a form typed over a value type. Both pass the symbol straight to SymbolicExpression.
 */
namespace Valvalix.Models.NodeModel
{
    public class VariableExpression : SymbolicExpression
    {
        public override ExpressionResolutionClass resolutionClass { get { return ExpressionResolutionClass.Variable; } }

        public VariableExpression(string symbol) : base(symbol) { }
    }

    public class VariableExpression<T> : SymbolicExpression<T> where T : struct
    {
        public override ExpressionResolutionClass resolutionClass { get { return ExpressionResolutionClass.Variable; } }

        public VariableExpression(string symbol) : base(symbol) { }
    }
}
