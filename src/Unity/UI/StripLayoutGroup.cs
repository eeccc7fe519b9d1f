namespace Valvalix.Unity.UI
{

	using System;
	using System.Collections.Generic;
	using System.Linq;

	using UnityEngine;
	using UnityEngine.UI;

	/// <summary>
	/// Packs children into m_Count strips, always adding the next child to the strip with the
	/// smallest running span so strip lengths stay balanced.
	/// </summary>
	[ExecuteInEditMode]
	[RequireComponent(typeof(RectTransform))]
	[AddComponentMenu("UI/Strip Layout Group")]
	public class StripLayoutGroup : LayoutGroup, ILayoutElement
	{

		/// <summary>
		/// Internal cache of the components <see cref="RectTransform"/>.
		/// </summary>
		[SerializeField]
		[HideInInspector]
		private RectTransform m_Rect;
		/// <summary>
		/// Axis that the ‘strips’ of this group are layed out along.
		/// </summary>
		[SerializeField]
		private RectTransform.Axis m_StripAxis;
		/// <summary>
		/// The width of a strip to fit a child in one strip.
		/// </summary>
		[SerializeField]
		private float m_StripSize;
		/// <summary>
		/// The gap between each strip.
		/// </summary>
		private float m_StripSpacing;
		/// <summary>
		/// The gap between children on the strip (computed).
		/// </summary>
		private float m_ChildSpacing;
		/// <summary>
		/// Number of strips.
		/// </summary>
		[SerializeField]
		private int m_Count;
		/// <summary>
		/// Layout priority passed through element layout system.
		/// </summary>
		[SerializeField]
		private int m_LayoutPriority;
		/// <summary>
		/// Should this layout group control the span of its children?
		/// </summary>
		[SerializeField]
		private bool m_ChildControlSpan;

		/// <summary>
		/// Pool of spare use strip objects.
		/// </summary>
		private Stack<Strip> m_StripsPool = new Stack<Strip>();
		/// <summary>
		/// Index of strips to children, etc.
		/// </summary>
		[SerializeField]
		private List<Strip> m_Strips = new List<Strip>();

		/// <summary>
		/// Minimum size variable required by the <see cref="ILayoutElement"/> interface.
		/// </summary>
		private Vector2 m_MinSize;
		/// <summary>
		/// Preferred size variable required by the <see cref="ILayoutElement"/> interface.
		/// </summary>
		private Vector2 m_PreferredSize;
		/// <summary>
		/// Flexible size variable required by the <see cref="ILayoutElement"/> interface.
		/// </summary>
		private Vector2 m_FlexibleSize;

		float ILayoutElement.minWidth => m_MinSize[0];
		float ILayoutElement.preferredWidth => m_PreferredSize[0];
		float ILayoutElement.flexibleWidth => m_FlexibleSize[0];
		float ILayoutElement.minHeight => m_MinSize[1];
		float ILayoutElement.preferredHeight => m_PreferredSize[1];
		float ILayoutElement.flexibleHeight => m_FlexibleSize[1];
		int ILayoutElement.layoutPriority => m_LayoutPriority;

		/// <summary>
		/// Get padding for the provided axis.
		/// </summary>
		/// <param name="x">
		/// An axis index (0 for horizontal and 1 for vertical).
		/// </param>
		/// <returns>
		/// The padding dimension associated with the provided axis.
		/// </returns>
		private float GetPadding(int x)
		{
			return x == 0 ? m_Padding.horizontal : m_Padding.vertical;
		}

		/// <summary>
		/// Calculate the layout element properties for this layout element along the given axis.
		/// </summary>
		/// <param name="x">
		/// An axis index (0 for horizontal and 1 for vertical).
		/// </param>
		private float CalculateFixedAxis(int x)
		{
			// Two strips of size 100 with spacing 10 and 8 horizontal padding give 2 * 100 + 1 *
			// 10 + 8 = 218; a count of zero yields a negative spacing term.
			return m_Count * m_StripSize + (m_Count - 1) * m_StripSpacing + GetPadding(x);
		}

		protected override void OnEnable()
		{
			base.OnEnable();
			// Cached here because SetSpacing needs the rect to mark the layout for rebuild.
			m_Rect = GetComponent<RectTransform>();
		}

		/// <summary>
		/// Strips are returned to the pool emptied, so InitializeStrips can reuse them without
		/// leftover children or offsets.
		/// </summary>
		private void ClearStrips()
		{
			foreach (var strip in m_Strips)
			{
				strip.children.Clear();
				strip.childSpans.Clear();
				strip.childOffsets.Clear();
				strip.sumOfChildSpans = 0f;
				m_StripsPool.Push(strip);
			}
			m_Strips.Clear();
		}

		private void InitializeStrips()
		{
			// Always ends with exactly m_Count empty strips, drawing from the pool before
			// allocating.
			for (var i = 0; i < m_Count; i++)
			{
				if (m_StripsPool.Count > 0)
				{
					m_Strips.Add(m_StripsPool.Pop());
				}
				else
				{
					m_Strips.Add(new Strip());
				}
			}
		}

		/// <summary>
		/// Calculate the layout element properties for the aggregate strip axis.
		/// </summary>
		/// <param name="x">
		/// An axis index (0 for horizontal and 1 for vertical).
		/// </param>
		private float CalculateStripAxis(int x)
		{
			// Strips are rebuilt from scratch on every input pass, so SetLayout must run after
			// this pass to see the current assignment.
			ClearStrips();
			InitializeStrips();
			foreach (var rTransform in rectChildren)
			{
				// Skip objects with layout elements that want to be ignored.
				var layoutElement = rTransform.GetComponent<LayoutElement>();
				// Children without a LayoutElement are laid out; only an explicit ignoreLayout
				// excludes them.
				if (layoutElement == null || !layoutElement.ignoreLayout)
				{
					// Sort child into the shortest of the current strips.
					var strip = m_Strips.MinBy(s => s.sumOfChildSpans);
					// Work out its span along the flexible axis.
					var span = m_ChildControlSpan ?
						LayoutUtility.GetPreferredSize(rTransform, x) : 
						rTransform.sizeDelta[x];
					strip.children.Add(rTransform);
					strip.childSpans.Add(span);
					// The offset is the strip's span total before this child, so the first child
					// in each strip sits at zero.
					strip.childOffsets.Add(strip.sumOfChildSpans);
					strip.sumOfChildSpans += span;
				}
			}
			// The tallest strip sets the size: spans 30 and 50 with child spacing 4 give 80 + 1 *
			// 4 = 84, plus padding.
			return m_Strips.Select(s => s.sumOfChildSpans + (s.children.Count - 1) * m_ChildSpacing).Max() + GetPadding(x);
		}

		public void SetSpacing(float spacing)
		{
			// One value drives both the gap between strips and the gap between children in a
			// strip.
			m_StripSpacing = spacing;
			m_ChildSpacing = spacing;
			LayoutRebuilder.MarkLayoutForRebuild(m_Rect);
		}

		/// <summary>
		/// Calculate the layout element properties for this layout element along the given axis.
		/// </summary>
		/// <param name="x">
		/// An axis index (0 for horizontal and 1 for vertical).
		/// </param>
		private void CalculateLayoutInput(int x)
		{
			// Only the strip axis depends on the children; the other axis is fixed by strip count,
			// size and spacing.
			var value = ((int)m_StripAxis == x) ?
				CalculateStripAxis(x) :
				CalculateFixedAxis(x);
			m_MinSize[x] = value;
			m_PreferredSize[x] = value;
			// Zero flexible size keeps parent layouts from stretching this group beyond its
			// computed size.
			m_FlexibleSize[x] = 0;
		}

		public override void CalculateLayoutInputHorizontal()
		{
			// The base collects rectChildren, which the strip pass sorts.
			base.CalculateLayoutInputHorizontal();
			CalculateLayoutInput(0);
		}
		public override void CalculateLayoutInputVertical()
		{
			CalculateLayoutInput(1);
		}

		/// <summary>
		/// Set the positions and sizes of the child layout elements for the given axis.
		/// </summary>
		/// <param name="x">
		/// An axis index (0 for horizontal and 1 for vertical)
		/// </param>
		private void SetLayout(int x)
		{
			var start = x == 0 ? m_Padding.left : m_Padding.top;
			for (int s = 0; s < m_Strips.Count; ++s)
			{
				var strip = m_Strips[s];
				for (int i = 0; i < strip.children.Count; ++i)
				{
					var child = strip.children[i];
					// Along the strip axis a child follows the spans and spacings before it in its
					// strip; across it, the child sits in its strip.
					float span = x == (int)m_StripAxis ? strip.childSpans[i] : m_StripSize;
					float position = start + (x == (int)m_StripAxis ?
						strip.childOffsets[i] + i * m_ChildSpacing :
						s * (m_StripSize + m_StripSpacing));
					if (m_ChildControlSpan)
					{
						SetChildAlongAxis(child, x, position, span);
					}
					else
					{
						SetChildAlongAxis(child, x, position);
					}
				}
			}
		}

		public override void SetLayoutHorizontal()
		{
			SetLayout(0);
		}

		public override void SetLayoutVertical()
		{
			SetLayout(1);
		}

		/// <summary>
		/// Serializable object that stores references to a list of child objects
		/// and their pending offsets.
		/// </summary>
		[Serializable]
		private class Strip
		{
			public readonly List<RectTransform> children;
			public readonly List<float> childSpans;
			public readonly List<float> childOffsets;
			public float sumOfChildSpans;

			public Strip()
			{
				children = new List<RectTransform>();
				childSpans = new List<float>();
				childOffsets = new List<float>();
			}
		}
	}


}
