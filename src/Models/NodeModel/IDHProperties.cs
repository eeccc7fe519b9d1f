using Valvalix.Models.Physical;

namespace Valvalix.Models.NodeModel
{
	/// <summary>
	/// Describes a node that houses D-H parameters.
	/// </summary>
	[NodeProperty(true)]
	public interface IDHProperties
	{
		/// <summary>
		/// Gets/sets the offset distance, d.
		/// </summary>
		IExpression<Length> d { get; set; }

		/// <summary>
		/// Gets/sets the link length, r.
		/// </summary>
		IExpression<Length> r { get; set; }

		/// <summary>
		/// Gets/sets the joint rotation, θ.
		/// </summary>
		IExpression<Angle> theta { get; set; }

		/// <summary>
		/// Gets/sets the link twist, α.
		/// </summary>
		IExpression<Angle> alpha { get; set; }
	}
}
