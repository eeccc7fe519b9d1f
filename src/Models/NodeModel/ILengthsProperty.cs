using System.Collections.Generic;
using Valvalix.Models.Physical;

namespace Valvalix.Models.NodeModel
{
	/// <summary>
	/// Describes a node that houses a list of lengths.
	/// </summary>
	[NodeProperty(true)]
	public interface ILengthsProperty
	{
		/// <summary>
		/// Gets/sets the lengths.
		/// </summary>
		IReadOnlyList<IExpression<Length>> lengths { get; set; }
	}
}
