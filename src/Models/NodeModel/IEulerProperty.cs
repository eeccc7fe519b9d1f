using Valvalix.Models.Physical;

namespace Valvalix.Models.NodeModel
{
	/// <summary>
	/// Describes a type of node that can be constucted from, interpreted as, or converted into an Euler-angle triplet.
	/// </summary>
	[NodeProperty(true)]
	public interface IEulerProperty
	{
		/// <summary>
		/// Gets/sets the Euler angles defining a transform.
		/// </summary>
		Angle3 euler { get; set; }
	}
}
