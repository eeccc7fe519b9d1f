using System;

namespace Valvalix.Models.NodeModel
{
	/// <summary>
	/// Describes a type of node that defines a type.
	/// </summary>
	[NodeProperty(true)]
	public interface ITypeProperty
	{
		/// <summary>
		/// The type declared by this node.
		/// </summary>
		Type type { get; set; }
	}
}
