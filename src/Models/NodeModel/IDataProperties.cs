namespace Valvalix.Models.NodeModel
{
	/// <summary>
	/// Describes a type of node that defines data properties.
	/// </summary>
	[NodeProperty(true)]
	public interface IDataProperties
	{
		/// <summary>
		/// Gets/sets the size, in bytes, of the data within this node.
		/// </summary>
		int length { get; set; }

		/// <summary>
		/// Gets/sets the one-based index of bytes that begin the data within this node.
		/// </summary>
		int index { get; set; }
	}
}
