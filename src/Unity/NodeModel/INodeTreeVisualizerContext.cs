/*
 * Read-side view of one visualization: the expression context, the created GameObjects, the root
 * frame components, lookups from a node to its GameObject or component, and components queried by
 * type from a cache.
 */
using System.Collections.Generic;
using Valvalix.Models.NodeModel;
using UnityEngine;

namespace Valvalix.Unity.NodeModel
{
    public interface INodeTreeVisualizerContext
    {
        #region Properties

        ExpressionResolutionContext expressionResolutionContext { get; }
        IEnumerable<GameObject> gameObjects { get; }

        IReadOnlyList<FrameComponent> rootFrameComponents { get; }
        #endregion

        #region Methods

        bool TryGetGameObject(Node node, out GameObject gameObject);
        bool TryGetComponent<TNode>(TNode node, out NodeComponent component) where TNode : Node;
        /// <summary>
        /// Typed lookup keyed by node alone; the shown implementation returns true with a null
        /// component when the stored component is of another type.
        /// </summary>
        bool TryGetComponent<TNode, TNodeComponent>(TNode node, out TNodeComponent component)
            where TNode : Node
            where TNodeComponent : NodeComponent<TNode>;

        IEnumerable<TComponent> GetCachedComponents<TComponent>() where TComponent : Component;
        #endregion
    }
}
