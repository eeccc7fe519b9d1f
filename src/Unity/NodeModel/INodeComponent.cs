/*
 * Exposes the model node behind a component; the generic form narrows that node's type through a
 * covariant parameter.
 */
using Valvalix.Models.NodeModel;

namespace Valvalix.Unity.NodeModel
{
    public interface INodeComponent
    {
        #region Properties

        Node node { get; }
        #endregion
    }

    // Primarily for convenience/C# type system's sake
    public interface INodeComponent<out TNode> : INodeComponent
    {
        #region Properties

        new TNode node { get; }
        #endregion
    }
}
