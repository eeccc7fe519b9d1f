/*
 * Maps node types to prefabs registered with AddPrefab, looked up by a node's runtime type.
 */
using Valvalix.Models.NodeModel;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Valvalix.Unity.NodeModel
{
	public class NodePrefabProvider
	{
		private readonly Dictionary<Type, GameObject> m_Prefabs;

		public NodePrefabProvider()
		{
			m_Prefabs = new Dictionary<Type, GameObject>();
		}

		public void AddPrefab<TNode>(GameObject prefab) where TNode : Node
		{
			// Registering the same node type twice throws ArgumentException.
			m_Prefabs.Add(typeof(TNode), prefab);
		}

		public bool TryGetPrefab(Node node, out GameObject prefab)
		{
			// Exact type match: a derived node type does not find the prefab of its base type.
			return m_Prefabs.TryGetValue(node.GetType(), out prefab);
		}
	}
}
