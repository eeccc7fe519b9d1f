namespace Valvalix.Models.NodeModel
{
	/// <summary>
	/// Describes how an expression is resolved.
	/// </summary>
	public enum ExpressionResolutionClass
	{
		/// <summary>
		/// A constant value.
		/// </summary>
		Constant,

		/// <summary>
		/// A symbolic value.
		/// </summary>
		Variable,

		/// <summary>
		/// A literal value.
		/// </summary>
		Value

	}
}
