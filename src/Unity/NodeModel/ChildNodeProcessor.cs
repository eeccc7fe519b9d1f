using System.Reflection;
using Valvalix.Models.NodeModel;
using UnityEngine;

namespace Valvalix.Unity.NodeModel
{
    /// <summary>
    /// A node processor that parents a node's GameObject/graphic
    /// to its parent node's GameObject/graphic.
    /// </summary>
    public class ChildNodeProcessor : NodeGameObjectPostProcessor<IChildNode>
    {
        protected override void PostProcessNodeGameObject(IChildNode node, GameObject gameObject)
        {
            // The parent node's GameObject must already be registered in the context, so parents
            // have to be processed before children.
            if (context.TryGetGameObject(node.parent, out var parentGameObject))
            {
                // Passing false keeps the local pose, so the child is placed relative to its new
                // parent.
                gameObject.transform.SetParent(parentGameObject.transform, false);
            }
            else
            {
                Debug.LogError($"Missing parent GameObject for {node.GetType().Name}.");
            }
        }
    }
}
