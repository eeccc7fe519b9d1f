namespace Valvalix.Models.NodeModel
{
	/// <summary>
	/// Describes a node that is capable of passing unique options to a subsystem, e.g. serial port settings.
	/// </summary>
	[NodeProperty(true)]
	public interface IParamsProperty
	{
		/// <summary>
		/// Gets/sets the parameter.
		/// </summary>
		string @params { get; set; }
	}
}
