/*
 * Holds the per-rebuild state shared by node processors and the visualizer. This state is a map
 * from each node to its GameObject, a map from each node to its component, a cache of components
 * that can be queried by type, the list of root frame components, and the expression context.
 * Processors fill it through the Add and Cache methods during a rebuild. Readers use the TryGet
 * methods and the read-only views. Clear empties all of it before the next rebuild.
 */
using System.Collections.Generic;
using Valvalix.Models.NodeModel;
using UnityEngine;

namespace Valvalix.Unity.NodeModel
{
    public class NodeTreeVisualizerContext : INodeTreeVisualizerContext
    {
        #region Members

        #region Readonly Fields

        private readonly ExpressionResolutionContext m_ExpressionResolutionContext;

        private readonly Dictionary<Node, GameObject> m_GameObjects;
        private readonly Dictionary<Node, NodeComponent> m_NodeComponentLookup;

        private readonly ComponentCache m_ComponentCache;

        private readonly List<FrameComponent> m_RootFrameComponents;
        /// <summary>
        /// Live read-only wrapper over m_RootFrameComponents, created once, so callers see later
        /// additions and Clear without a new wrapper.
        /// </summary>
        private readonly IReadOnlyList<FrameComponent> m_RootFrameComponentsReadOnly;
        #endregion

        #region Properties

        public ExpressionResolutionContext expressionResolutionContext => m_ExpressionResolutionContext;
        public IEnumerable<GameObject> gameObjects => m_GameObjects.Values;

        public IReadOnlyList<FrameComponent> rootFrameComponents => m_RootFrameComponentsReadOnly;
        #endregion

        #region Constructors

        public NodeTreeVisualizerContext()
        {
            m_ExpressionResolutionContext = new ExpressionResolutionContext();
            m_GameObjects = new Dictionary<Node, GameObject>();
            m_NodeComponentLookup = new Dictionary<Node, NodeComponent>();
            m_ComponentCache = new ComponentCache();
            m_RootFrameComponents = new List<FrameComponent>();
            m_RootFrameComponentsReadOnly = m_RootFrameComponents.AsReadOnly();
        }

        /// <summary>
        /// Capacity presizes every collection, the component cache included.
        /// </summary>
        public NodeTreeVisualizerContext(int capacity)
        {
            m_ExpressionResolutionContext = new ExpressionResolutionContext();
            m_GameObjects = new Dictionary<Node, GameObject>(capacity);
            m_NodeComponentLookup = new Dictionary<Node, NodeComponent>(capacity);
            m_ComponentCache = new ComponentCache(capacity);
            m_RootFrameComponents = new List<FrameComponent>(capacity);
            m_RootFrameComponentsReadOnly = m_RootFrameComponents.AsReadOnly();
        }
        #endregion

        #region Methods

        /// <summary>
        /// Dictionary.Add throws if the node is already mapped, so each node gets one GameObject
        /// until the next Clear.
        /// </summary>
        public void AddGameObject(Node node, GameObject gameObject)
        {
            m_GameObjects.Add(node, gameObject);
        }

        public void AddComponent<TNode, TNodeComponent>(TNode node, TNodeComponent component)
            where TNode : Node
            where TNodeComponent : NodeComponent<TNode>
        {
            // Add throws on a node that already has a component; Setcomponent replaces the entry
            // instead.
            m_NodeComponentLookup.Add(node, component);
        }

        public void AddRootFrameComponent(FrameComponent frameComponent)
        {
            m_RootFrameComponents.Add(frameComponent);
        }

        public void CacheComponent(NodeComponent component)
        {
            m_ComponentCache.Cache(component, false, true);
        }

        /// <summary>
        /// Indexer assignment inserts or overwrites without throwing.
        /// </summary>
        public void Setcomponent(Node node, NodeComponent component)
        {
            m_NodeComponentLookup[node] = component;
        }

        public bool TryGetGameObject(Node node, out GameObject gameObject)
        {
            return m_GameObjects.TryGetValue(node, out gameObject);
        }

        public bool TryGetComponent<TNode>(TNode node, out NodeComponent component) where TNode : Node
        {
            return m_NodeComponentLookup.TryGetValue(node, out component);
        }

        public bool TryGetComponent<TNode, TNodeComponent>(TNode node, out TNodeComponent component)
            where TNode : Node
            where TNodeComponent : NodeComponent<TNode>
        {
            // The match is on the node alone. A stored component of another type gives true with
            // component set to null, so a true result does not by itself mean a usable component.
            if (m_NodeComponentLookup.TryGetValue(node, out var nodeComponent))
            {
                component = nodeComponent as TNodeComponent;
                return true;
            }

            component = null;
            return false;
        }

        public IEnumerable<TComponent> GetCachedComponents<TComponent>() where TComponent : Component
        {
            return m_ComponentCache.GetComponents<TComponent>();
        }
        #endregion

        #region Methods

        /// <summary>
        /// Objects are not destroyed here; the visualizer destroys them before calling this.
        /// </summary>
        public void Clear()
        {
            m_ExpressionResolutionContext.Clear();
            m_GameObjects.Clear();
            m_NodeComponentLookup.Clear();
            m_ComponentCache.Clear();
            m_RootFrameComponents.Clear();
        }
        #endregion

        #endregion
    }
}
