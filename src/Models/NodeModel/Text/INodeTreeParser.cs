namespace Valvalix.Models.NodeModel.Text
{
    /// <summary>
    /// Parses input of type <typeparamref name="TInput"/> into a node tree.
    /// </summary>
    public interface INodeTreeParser<TInput> : IParser<TInput, INodeTree>
    {
    }
}
