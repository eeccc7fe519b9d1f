namespace Valvalix.Models.NodeModel
{
	/// <summary>
	/// Describes a type of node that declares a unit of measure.
	/// </summary>
	[NodeProperty(true)]
	public interface IUnitProperty
	{
		/// <summary>
		/// Gets/sets the unit of measure.
		/// </summary>
		string unit { get; set; }
	}
}
