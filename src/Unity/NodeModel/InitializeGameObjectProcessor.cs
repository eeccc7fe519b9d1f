using Valvalix.Models.NodeModel;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Valvalix.Unity.NodeModel
{
    /// <summary>
    /// A node processor that initializes a node GameObject from a
    /// <see cref="NodePrefabProvider"/> prefab if it provides one, or
    /// a new <see cref="GameObject"/> otherwise (<see cref="DefaultPrefabProvider"/>)
    /// and parents it to the provided <see cref="Transform"/>.
    /// </summary>
    /// <seealso cref="NodePrefabProvider"/>
    public class InitializeGameObjectProcessor : NodeProcessor
    {
        private NodePrefabProvider m_PrefabProvider;
        private Transform m_Parent;

        public InitializeGameObjectProcessor(NodePrefabProvider prefabProvider, Transform parent = null)
        {
            m_PrefabProvider = prefabProvider;
            m_Parent = parent;
        }

        public override bool TryProcessNode(Node node)
        {
            var gameObject = InitializeGameObject(node);
            // The name is the node type name with every "Node" removed, such as "FrameNode"
            // becoming "Frame".
            gameObject.name = node.GetType().Name.Replace("Node", "");
            // A null parent leaves the object at the scene root; false keeps the prefab's local
            // pose.
            gameObject.transform.SetParent(m_Parent, false);
            context.AddGameObject(node, gameObject);
            // Always reports success, so every node gets a GameObject.
            return true;
        }

        private GameObject InitializeGameObject(Node node)
        {
            if (m_PrefabProvider.TryGetPrefab(node, out var prefab))
            {
                return Object.Instantiate(prefab);
            }
            return new GameObject();
        }
    }
}
