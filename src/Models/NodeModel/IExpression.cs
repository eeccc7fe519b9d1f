using System;

namespace Valvalix.Models.NodeModel
{
	/// <summary>
	/// Represents a value expression as supplied to the internal logic or by the user via
	/// some means of input.
	/// </summary>
	public interface IExpression
	{
		/// <summary>
		/// Gets the resolution class, or how this value is produced.
		/// </summary>
		ExpressionResolutionClass resolutionClass { get; }

		/// <summary>
		/// Gets the type of value produces by this expression.
		/// </summary>
		Type type { get; }
	}

	/// <summary>
	/// Represents an expression that produces a value of type <typeparamref name="T"/>.
	/// </summary>
	public interface IExpression<T> : IExpression
	{
	}
}
