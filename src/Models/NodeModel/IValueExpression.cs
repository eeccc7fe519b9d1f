namespace Valvalix.Models.NodeModel
{
	/// <summary>
	/// Describes an expression that results in some value.
	/// </summary>
	public interface IValueExpression<T> : IExpression<T>, IExpression where T : struct
	{
		/// <summary>
		/// Gets a value indicating the value of the expression.
		/// </summary>
		T? value { get; }
	}
}
