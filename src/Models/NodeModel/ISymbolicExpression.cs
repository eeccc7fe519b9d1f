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

	/// <summary>
	/// Describes a symbolic expression that produces a value of type <typeparamref name="T"/>.
	/// </summary>
	public interface ISymbolicExpression<T> : ISymbolicExpression, IExpression<T>
	{
	}
}
