using System.Collections.Generic;
using System.Linq;

namespace Valvalix.Models.NodeModel.Text
{
	/// <summary>
	/// Provides an interface to a class that enables the construction of a <see cref="Node"/>-derived
	/// object from text-based properties.
	/// </summary>
	public interface INodeFactory : IErrors, IWarnings
	{
		/// <summary>
		/// Creates a <see cref="Node"/> from the given <paramref name="properties"/>.
		/// </summary>
		/// <param name="properties">The properties to use when creating the <see cref="Node"/>.</param>
		/// <returns>The created <see cref="Node"/>.</returns>
		Node CreateNode(IEnumerable<(string key, string value)> properties);
	}

	/// <summary>
	/// Provides an interface to a class that enables the construction of a <typeparamref name="TNode"/> object.
	/// </summary>
	public interface INodeFactory<TNode> : INodeFactory where TNode : Node
	{
		/// <summary>
		/// Creates a <typeparamref name="TNode"/> from the given <paramref name="properties"/>.
		/// </summary>
		/// <param name="properties">The properties to use when creating the <typeparamref name="TNode"/>.</param>
		/// <returns>The created <typeparamref name="TNode"/>.</returns>
		new TNode CreateNode(IEnumerable<(string key, string value)> properties);
	}
}
