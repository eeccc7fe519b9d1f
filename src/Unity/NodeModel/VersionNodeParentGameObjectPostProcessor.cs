/*
 * Appends a VersionNode's non-blank value and alternate value, in parentheses, to the name of its
 * parent GameObject.
 */
using Valvalix.Models.NodeModel;
using System.Collections.Generic;
using UnityEngine;

namespace Valvalix.Unity.NodeModel
{
	public class VersionNodeParentGameObjectPostProcessor : NodeParentGameObjectPostProcessor<VersionNode>
	{
		/// <summary>
		/// One buffer, cleared on each call, so no new list is made per node.
		/// </summary>
		private readonly List<string> m_VersionStrings;

		public VersionNodeParentGameObjectPostProcessor()
		{
			m_VersionStrings = new List<string>(2);
		}

		protected override void PostProcessNodeParentGameObject(VersionNode node, GameObject parentGameObject)
		{
			m_VersionStrings.Clear();
			if (!string.IsNullOrWhiteSpace(node.value))
			{
				m_VersionStrings.Add(node.value);
			}
			if (!string.IsNullOrWhiteSpace(node.alt))
			{
				m_VersionStrings.Add(node.alt);
			}
			if (m_VersionStrings.Count > 0)
			{
				// With value "2.0" and alt "2" this adds " (2.0, 2)"; when both are blank the name
				// is unchanged.
				parentGameObject.name += " (" + string.Join(", ", m_VersionStrings) + ")";
			}
		}
	}
}
