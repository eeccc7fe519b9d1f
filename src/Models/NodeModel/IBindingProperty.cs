namespace Valvalix.Models.NodeModel
{
	/// <summary>
	/// Describes a type of node that provides a symbol to bind a value to.
	/// </summary>
	[NodeProperty(true)]
	public interface IBindingProperty
	{
		/// <summary>
		/// Gets/sets the symbol that will bind the value to this kind of <see cref="Node"/>.
		/// </summary>
		ISymbolicExpression binding { get; set; }
	}
}
