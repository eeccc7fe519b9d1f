using Valvalix.Models.Physical;

namespace Valvalix.Models.NodeModel
{
	/// <summary>
	/// Describes a type of node that defines an offset.
	/// </summary>
	[NodeProperty(true)]
	public interface IOffsetProperty
	{
		/// <summary>
		/// Gets/sets the X/Y/Z offset of this node with respect to its parent node.
		/// </summary>
		/// <remarks>
		/// Presuming that the <see cref="Node"/> is a node in a transform hierarchy, this property 
		/// defines the translation of the transform in its local Cartesian space.
		/// </remarks>
		Length3 offset { get; set; }
	}
}
