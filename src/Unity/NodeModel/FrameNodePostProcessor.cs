/*
 * Registers a frame's component as a root frame with the context, but only when its parent node is
 * a FramesNode.
 */
using Valvalix.Models.NodeModel;

namespace Valvalix.Unity.NodeModel
{
    public class FrameNodePostProcessor : NodeComponentPostProcessor<FrameNode, FrameComponent>
    {
        protected override void PostProcessNodeComponent(FrameNode node, FrameComponent component)
        {
            if (node.parent is FramesNode)
            {
                context.AddRootFrameComponent(component);
            }
        }
    }
}
