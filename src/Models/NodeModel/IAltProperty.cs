namespace Valvalix.Models.NodeModel
{
	/// <summary>
	/// Describes a node that provides an alternative display text.
	/// </summary>
	[NodeProperty(true)]
	public interface IAltProperty
	{
		/// <summary>
		/// Alternative display text for the node.
		/// </summary>
		string alt { get; set; }
	}
}
