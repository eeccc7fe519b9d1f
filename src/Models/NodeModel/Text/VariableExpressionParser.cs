using System.Linq;

namespace Valvalix.Models.NodeModel.Text
{
	/// <summary>
	/// Describes a parser whose purpose is to produce a <see cref="VariableExpression"/> from a string.
	/// </summary>
	public class VariableExpressionParser : SymbolicExpressionParser
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="prefix">The prefix to use, distinguishing it from other kinds of expressions.</param>
		public VariableExpressionParser(string prefix) : base(prefix) { }

		#region implementation
		/// <inheritdoc/>
		protected override ISymbolicExpression InitializeExpression(string symbol) => new VariableExpression(symbol);

		#endregion
	}

	/// <summary>
	/// Describes a parser whose purpose is to produce a <see cref="VariableExpression{T}"/> from a string.
	/// </summary>
	/// <typeparam name="T">A struct implementation of <see cref="IValue"/>.</typeparam>
	public class VariableExpressionParser<T> : SymbolicExpressionParser<T> where T : struct
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="prefix">The prefix to use, distinguishing it from other kinds of expressions.</param>
		public VariableExpressionParser(string prefix) : base(prefix) { }

		#region implementation
		/// <inheritdoc/>
		protected override ISymbolicExpression<T> InitializeExpression(string symbol) => new VariableExpression<T>(symbol);
		#endregion
	}
}
