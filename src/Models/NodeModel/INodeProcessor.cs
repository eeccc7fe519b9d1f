namespace Valvalix.Models.NodeModel
{
	/// <summary>
	/// Describes a type that applies some logic to a <see cref="Node"/> in some <typeparamref name="TContext"/>.
	/// </summary>
	public interface INodeProcessor<TContext>
	{
		/// <summary>
		/// Gets/sets the context for this processor;  i.e. the context of the operation currently being executed.
		/// </summary>
		TContext context { get; set; }
		/// <summary>
		/// Processes the given <paramref name="node"/> in a way dependent upon the capabilities of its type.
		/// </summary>
		/// <param name="node">The <see cref="Node"/> to process.</param>
		bool TryProcessNode(Node node);
	}

	/// <summary>
	/// Describes a type that applies some logic to a <see cref="Node"/> in some <typeparamref name="TContext"/>.
	/// </summary>
	public interface INodeProcessor<TContext, INode> : INodeProcessor<TContext>
	{
		/// <summary>
		/// Processes the given <typeparamref name="TNode"/>.
		/// </summary>
		/// <typeparam name="TNode">A <see cref="Node"/>-derived type that implements the logic ofr/and <typeparamref name="INode"/>
		/// and which can be processed by this processor.</typeparam>
		/// <param name="node">The <see cref="Node"/> to process.</param>
		void ProcessNode<TNode>(TNode node) where TNode : Node, INode;
	}
}
