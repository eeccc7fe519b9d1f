using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

using UnityEngine.Events;

namespace Valvalix.Unity.UI
{
public abstract class SplitLayoutGroup : LayoutGroup
{
	private List<(RectTransform, LayoutInput)> m_Elements = new List<(RectTransform, LayoutInput)>();
	/// <summary>
	/// The unnormalized weights of the child objects.
	/// </summary>
	[SerializeField]
	private List<float> m_Weights = new List<float>();
	[SerializeField]
	private List<float> m_NormalWeights = new List<float>();
	/// <summary>
	/// The primary axis on which objects are laid out.
	/// </summary>
	protected abstract int primaryAxis { get; }
	/// <summary>
	/// The secondary axis on which objects stretch
	/// </summary>
	protected abstract int secondaryAxis { get; }

	/// <summary>
	/// Rebuilds weights: extra weights are trimmed, missing ones are seeded from each new element's
	/// preferred size on the primary axis, and all are divided by their sum. Weights 1 and 3 give
	/// 0.25 and 0.75.
	/// </summary>
	protected void CalculateLayoutInput()
	{
		m_Elements.Clear();

		var self = rectTransform.rect;

		for (var i = 0; i < transform.childCount; i++)
		{
			var child = transform.GetChild(i) as RectTransform;
			var element = child.GetComponent<LayoutElement>();
			// Inactive children and those that ignore layout take no share.
			if (child == null || !child.gameObject.activeInHierarchy || (element != null && element.ignoreLayout))
				continue;
			m_Elements.Add((child, new LayoutInput(
				LayoutUtility.GetMinWidth(child), LayoutUtility.GetPreferredWidth(child), float.PositiveInfinity,
				LayoutUtility.GetMinHeight(child), LayoutUtility.GetPreferredHeight(child), float.PositiveInfinity, false)));
		}

		while (m_Weights.Count > m_Elements.Count)
		{
			m_Weights.RemoveAt(m_Weights.Count - 1);
		}

		float total = 0;
		foreach (var weight in m_Weights)
		{
			total += weight;
		}

		while (m_Weights.Count < m_Elements.Count)
		{
			var el = m_Elements[m_Weights.Count].Item2;
			var size = new Vector2(el.preferredWidth, el.preferredHeight);
			var weight = size[primaryAxis];
			m_Weights.Add(weight);
			total += weight;
		}

		m_NormalWeights.Clear();
		foreach (var weight in m_Weights)
		{
			m_NormalWeights.Add(weight / total);
		}
	}

	/// <summary>
	/// Along the primary axis each child gets its normalized weight of the space inside the
	/// padding, one after another; along the secondary axis each fills that space.
	/// </summary>
	protected void SetLayout(int currentAxis)
	{
		var axis = currentAxis;
		var space = rectTransform.rect.size[axis] - (axis == 0 ? padding.horizontal : padding.vertical);
		float position = axis == 0 ? padding.left : padding.top;
		for (var i = 0; i < m_Elements.Count; i++)
		{
			var child = m_Elements[i].Item1;
			if (axis == primaryAxis)
			{
				var span = space * m_NormalWeights[i];
				SetChildAlongAxis(child, axis, position, span);
				position += span;
			}
			else
			{
				SetChildAlongAxis(child, axis, position, space);
			}
		}
	}

	public override void CalculateLayoutInputHorizontal()
	{
		// The horizontal pass comes before either SetLayout pass, so the elements are read here too.
		base.CalculateLayoutInputHorizontal();
		CalculateLayoutInput();
	}

	public override void CalculateLayoutInputVertical()
	{
		CalculateLayoutInput();
	}

	public override void SetLayoutHorizontal()
	{
		SetLayout(0);
	}

	public override void SetLayoutVertical()
	{
		SetLayout(1);
	}
}

}
