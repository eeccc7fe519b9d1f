using Valvalix.Models.Physical;

namespace Valvalix.Models.NodeModel
{
	/// <summary>
	/// Describes a type of node defining a distance.
	/// </summary>
	[NodeProperty(true)]
	public interface IDistanceProperty
	{
		/// <summary>
		/// Get/sets the distance from the parent node to this node.
		/// </summary>
		IExpression<Length> distance { get; set; }
	}
}
