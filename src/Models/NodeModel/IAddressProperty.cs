namespace Valvalix.Models.NodeModel
{
	/// <summary>
	/// Describes a node that has an address (for IO, games, etc).
	/// </summary>
	[NodeProperty(true)]
	public interface IAddressProperty
	{
		/// <summary>
		/// Address for IO or other use. Its format is not checked here.
		/// </summary>
		string address { get; set; }
	}
}
