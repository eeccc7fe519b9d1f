namespace Valvalix.Models.NodeModel
{
	/// <summary>
	/// Describes a type of node that defines a signed number, decimal or integer.
	/// </summary>
	[NodeProperty(true)]
	public interface INumberProperty
	{
		/// <summary>
		/// The number is kept as unparsed text, so it may be decimal or integer.
		/// </summary>
		string number { get; set; }
	}
}
