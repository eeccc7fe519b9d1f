using System;
using System.Collections.Generic;

namespace Valvalix.Models.NodeModel
{
	/// <summary>
	/// Defines an interface to a tree of <see cref="Node"/> objects.
	/// </summary>
	public interface INodeTree
	{
		/// <summary>
		/// Gets the count of the number of nodes in the tree.
		/// </summary>
		int count { get; }

		/// <summary>
		/// Gets/sets the <see cref="IValueParseContext"/> to use in the node tree.
		/// </summary>
		IValueParseContext valueParseContext { get; set; }

		/// <summary>
		/// Gets the first <see cref="Node"/> whose type matches the given <typeparamref name="T"/>.
		/// </summary>
		/// <typeparam name="T">A type of <see cref="Node"/> derived type.</typeparam>
		T GetNode<T>() where T : Node;

		/// <summary>
		/// Gets the collection of connect <see cref="Node"/> objects whose type matches the given <typeparamref name="T"/>.
		/// </summary>
		/// <typeparam name="T">A type of <see cref="Node"/> derived type.</typeparam>
		IEnumerable<T> GetAllNodes<T>() where T : Node;

		/// <summary>
		/// Gets every node in the tree, regardless of type.
		/// </summary>
		IEnumerable<Node> GetAllNodes();

		/// <summary>
		/// Gets the root nodes, i.e. those <see cref="Node"/> objects not parented by another <see cref="Node"/>.
		/// </summary>
		IEnumerable<Node> GetRootNodes();

		/// <summary>
		/// Traverse all nodes in this <see cref="Node"/> hierarchy in parent-then-child order.
		/// </summary>
		void TraverseNodes(Action<Node> callback);
	}
}
