namespace Valvalix.Models.NodeModel
{
	/// <summary>
	/// Describes a node that provides a version string.
	/// </summary>
	public interface IVersionProperty
	{
		/// <summary>
		/// Gets/sets the version.
		/// </summary>
		string version { get; set; }
	}
}
