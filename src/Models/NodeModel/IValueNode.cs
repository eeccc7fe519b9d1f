namespace Valvalix.Models.NodeModel
{
	/// <summary>
	/// Describes a <see cref="Node"/> that houses a value.
	/// </summary>
	/// <typeparam name="TValue">The type of value produced by this node.</typeparam>
	[NodeProperty(true)]
	public interface IValueNode<TValue>
	{
		/// <summary>
		/// Gets/sets the value of this <see cref="Node{TNode}"/>.
		/// </summary>
		TValue value { get; set; }
	}
}
