namespace Valvalix.Models.NodeModel
{
	/// <summary>
	/// Describes an object that has a root <see cref="Node"/>.
	/// </summary>
	public interface IChildNode
	{
		/// <summary>
		/// Get/sets the parent of this object.
		/// </summary>
		Node parent { get; set; }
	}
}
