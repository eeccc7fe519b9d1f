using Valvalix.Models.NodeModel;
using UnityEngine;

namespace Valvalix.Unity.NodeModel
{
	public class InitializeNodeComponentProcessor : NodeGameObjectPostProcessor<Node>
	{
		private NodeComponentTypeProvider m_ComponentTypeProvider;

		public InitializeNodeComponentProcessor(NodeComponentTypeProvider componentTypeProvider)
		{
			m_ComponentTypeProvider = componentTypeProvider;
		}

		private NodeComponent GetOrAddNodeComponent(Node node, GameObject gameObject)
		{
			// Node types with no registered component fall back to the base NodeComponent.
			if (!m_ComponentTypeProvider.TryGetNodeComponentType(node, out var type))
			{
				type = typeof(NodeComponent);
			}
			// The component type is reused if already present, otherwise added; the result is null
			// when that type does not derive from NodeComponent. A missing component equals the
			// engine's null, which ?? does not see.
			var component = gameObject.GetComponent(type);
			return (component != null ? component : gameObject.AddComponent(type)) as NodeComponent;
		}

		protected override void PostProcessNodeGameObject(Node node, GameObject gameObject)
		{
			// The node and context are set before caching so the component is dirty and ready when
			// it is first stored.
			var c = GetOrAddNodeComponent(node, gameObject);
			c.SetNode(node);
			c.SetExpressonResolutionContext(context.expressionResolutionContext);
			context.CacheComponent(c);
			context.Setcomponent(node, c);
		}
	}
}
