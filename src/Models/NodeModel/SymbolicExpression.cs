/*
 * Two abstract expressions named by a symbol string: one without a type argument, and one
 * restricted to value types. Both store the symbol unchanged and print it as their string form.
 */
namespace Valvalix.Models.NodeModel
{
    public abstract class SymbolicExpression : Expression, ISymbolicExpression
    {
        public string symbol { get; }

        public SymbolicExpression(string symbol)
        {
            this.symbol = symbol;
        }

        /// <summary>
        /// The untyped form carries no value type, so type reports null.
        /// </summary>
        public override System.Type type { get { return null; } }

        public override string ToString()
        {
            return symbol;
        }
    }

    public abstract class SymbolicExpression<T> : Expression<T>, ISymbolicExpression<T> where T : struct
    {
        public string symbol { get; }

        public SymbolicExpression(string symbol)
        {
            this.symbol = symbol;
        }

        public override string ToString()
        {
            return symbol;
        }
    }
}
