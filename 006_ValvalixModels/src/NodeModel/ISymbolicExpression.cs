namespace Valvalix.Models.NodeModel
{
	/// <summary>
	/// Describes a symbolic expression, that either declares the expression or
	/// consumes it by name, as a symbol.
	/// </summary>
	public interface ISymbolicExpression : IExpression
	{
		/// <summary>
		/// Gets the symbol naming the expression.
		/// </summary>
		string symbol { get; }
	}
}
