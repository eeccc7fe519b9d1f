namespace Valvalix.Models.NodeModel
{
	/// <summary>
	/// Describes a node that can be used as a target.
	/// </summary>
	[NodeProperty(true)]
	public interface ITargetProperty
	{
		/// <summary>
		/// The target name for this node. It is not validated here.
		/// </summary>
		string target { get; set; }
	}
}
