using System.Collections.Generic;

namespace Valvalix.Models.NodeModel
{
	/// <summary>
	/// Describes an object that hosts one or more <see cref="Node"/>-derived objects
	/// that are semantically children to the <see cref="IParentNode"/> object in a tree data structure.
	/// </summary>
	public interface IParentNode
	{
		/// <summary>
		/// Gets a mutable collection of child <see cref="Node"/> objects.
		/// </summary>
		List<Node> children { get; set; }
	}
}
