namespace Valvalix.Models.NodeModel
{
	/// <summary>
	/// Describes a type of node that declares a binding symbol.
	/// </summary>
	[NodeProperty(true)]
	public interface ISymbolProperty
	{
		/// <summary>
		/// Gets/sets the symbol that will be declared by this <see cref="Node"/>.
		/// </summary>
		string symbol { get; set; }
	}
}
