namespace Valvalix.Models.NodeModel
{
	/// <summary>
	/// Describes a type of node that defines a role, also known as a filter, that control whether the node is used.
	/// </summary>
	[NodeProperty(true)]
	public interface IRoleProperty
	{
		/// <summary>
		/// <para>
		/// Gets/sets the role flags that are associated with this <see cref="Node"/>.
		/// </para>
		/// <para>
		/// This is similar to Maya's Cameras having Render or Non-Renderable roles, with the exception
		/// that this model provides an int value to provide any number of additional roles and/or filters.
		/// </para>
		/// </summary>
		int role { get; set; }
	}
}
