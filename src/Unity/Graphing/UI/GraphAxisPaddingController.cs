/*
 * Sets the padding of the graph's layout group so that its plot container leaves room for every
 * active grid, axis, cap image, axis label and crosshair. RecalculatePadding gathers their rects,
 * finds their joint bounds in the parent's space, and adds the distance by which those bounds pass
 * the plot container on each side to the configured base padding. It runs from Update while the
 * dirty flag is set, from the horizontal layout callback, and whenever an axis finishes its own
 * layout.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections.Generic;
using System.Linq;

namespace Valvalix.Unity.Graphing.UI
{
	/// <summary>
	/// A layout controller that adjusts the padding of its layout group to enclose all grids, axes, labels, and crosshairs.
	/// </summary>
	[ExecuteInEditMode]
	[DisallowMultipleComponent]
	[RequireComponent(typeof(RectTransform), typeof(LayoutGroup), typeof(Graph))]
	[AddComponentMenu("UI/Graphing/Graph Axis Padding Controller")]
	public class GraphAxisPaddingController : UIBehaviour, ILayoutSelfController
	{
		[SerializeField]
		private Graph m_Graph;

		[SerializeField]
		private LayoutGroup m_Group;

		[SerializeField]
		private RectOffset m_Padding = new RectOffset();

		[SerializeField, HideInInspector]
		private RectTransform m_RectTransform;

		[SerializeField, HideInInspector]
		private RectTransform m_RectTransformParent;

		/// <summary>
		/// Reused buffer for the four corners of one rect, so measuring allocates no array per
		/// rect.
		/// </summary>
		private Vector3[] m_Corners = new Vector3[4];

		public RectTransform rectTransform
		{
			get
			{
				return m_RectTransform;
			}
		}

		/// <summary>
		/// Yields lazily in a fixed order: grids, then each axis followed by its caps and labels,
		/// then crosshairs; null grids, axes and crosshairs are skipped.
		/// </summary>
		private IEnumerable<RectTransform> rectTransforms
		{
			get
			{
				foreach (var grid in m_Graph.grids)
				{
					if (grid == null)
					{
						continue;
					}

					yield return grid.rectTransform;
				}

				foreach (var axis in m_Graph.axes)
				{
					if (axis == null)
					{
						continue;
					}

					yield return axis.rectTransform;

					if (axis.head != null)
					{
						yield return axis.head.rectTransform;
					}
					if (axis.tail != null)
					{
						yield return axis.tail.rectTransform;
					}

					foreach (var label in axis.labels)
					{
						yield return label.text.rectTransform;
					}
				}

				foreach (var crosshair in m_Graph.crosshairs)
				{
					if (crosshair == null)
					{
						continue;
					}

					yield return crosshair.rectTransform;
				}
			}
		}

		/// <summary>
		/// Marks the padding for this graph as being dirty. Call this after any change to the anchors or size delta of an axis or its hash marks.
		/// </summary>
		public void SetPaddingDirty()
		{
			m_PaddingIsDirty = true;
		}

		private bool m_PaddingIsDirty = true;

		protected void Update()
		{
			if (m_PaddingIsDirty)
			{
				RecalculatePadding();
			}
		}

		protected override void Awake()
		{
			base.Awake();

			// Compared with the engine's null, which an unassigned or destroyed reference equals.
			if (m_Graph == null) m_Graph = GetComponent<Graph>();
			if (m_Group == null) m_Group = GetComponent<LayoutGroup>();
			if (m_RectTransform == null) m_RectTransform = GetComponent<RectTransform>();
			// With no parent this stays null, and extents are taken in the object's own space.
			if (m_RectTransformParent == null && m_RectTransform.parent != null) m_RectTransformParent = m_RectTransform.parent.GetComponent<RectTransform>();
		}

		/// <summary>
		/// Converts the rect's world corners into the local space of m_RectTransformParent, which
		/// must be set before the call.
		/// </summary>
		private void GetCornersInParentSpace(RectTransform rectTransform)
		{
			rectTransform.GetWorldCorners(m_Corners);

			for (int i = 0; i < 4; i++)
			{
				m_Corners[i] = m_RectTransformParent.worldToLocalMatrix.MultiplyPoint3x4(m_Corners[i]);
			}
		}

		/// <summary>
		/// Returns the bounding box of the active rects and reports how many were counted. With
		/// none, the rect is built from the untouched float extremes, so callers check the count
		/// first.
		/// </summary>
		private Rect CalculateExtentsInParentSpace(IEnumerable<RectTransform> rectTransforms, out int count)
		{
			// Without a parent, measures in the object's own space by borrowing the field for one
			// recursive call, then resets it so later calls still see no parent.
			if (m_RectTransformParent == null)
			{
				m_RectTransformParent = m_RectTransform;
				var result = CalculateExtentsInParentSpace(rectTransforms, out count);
				m_RectTransformParent = null;
				return result;
			}

			count = 0;

			float xMin = float.MaxValue;
			float yMin = float.MaxValue;
			float xMax = float.MinValue;
			float yMax = float.MinValue;

			foreach (var rectTransform in rectTransforms)
			{
				if (rectTransform == null)
				{
					continue;
				}

				if (!rectTransform.gameObject.activeInHierarchy)
				{
					continue;
				}

				GetCornersInParentSpace(rectTransform);

				// Takes the minimum from corner 0 and the maximum from corner 2, which
				// GetWorldCorners returns as bottom-left and top-right.
				xMin = Mathf.Min(xMin, m_Corners[0].x);
				xMax = Mathf.Max(xMax, m_Corners[2].x);
				yMin = Mathf.Min(yMin, m_Corners[0].y);
				yMax = Mathf.Max(yMax, m_Corners[2].y);
				count += 1;
			}

			return new Rect(xMin, yMin, xMax - xMin, yMax - yMin);
		}

		public void RecalculatePadding()
		{
			// While the component is disabled the dirty flag stays set, so the work is redone
			// after it is running again.
			if (!isActiveAndEnabled)
			{
				return;
			}

			m_PaddingIsDirty = false;

			var rtList = new List<RectTransform>(rectTransforms.Where((rt) => rt != null));

			var extents = CalculateExtentsInParentSpace(rtList, out var count);

			if (count > 0 && m_Graph.plotContainer != null)
			{
				var padding = CalculateExtentsInParentSpace(m_Graph.plotContainer);

				// Each side grows by how far the content passes the plot container, rounded up to
				// whole pixels for RectOffset: a plot xMin of 50 and a content xMin of 20 give 30,
				// and a base left padding of 5 makes it 35.
				m_Group.padding.left = m_Padding.left + Mathf.CeilToInt(padding.xMin - extents.xMin);
				m_Group.padding.right = m_Padding.right + Mathf.CeilToInt(extents.xMax - padding.xMax);
				m_Group.padding.bottom = m_Padding.bottom + Mathf.CeilToInt(padding.yMin - extents.yMin);
				m_Group.padding.top = m_Padding.top + Mathf.CeilToInt(extents.yMax - padding.yMax);

				// Lays the group out right away with the new padding.
				m_Group.SetLayoutHorizontal();
				m_Group.SetLayoutVertical();
			}
			else
			{
				// With nothing to enclose, or no plot container, only the base padding applies.
				m_Group.padding.left = m_Padding.left;
				m_Group.padding.right = m_Padding.right;
				m_Group.padding.bottom = m_Padding.bottom;
				m_Group.padding.top = m_Padding.top;

				m_Group.SetLayoutHorizontal();
				m_Group.SetLayoutVertical();
			}
		}

		private Rect CalculateExtentsInParentSpace(params RectTransform[] rectTransforms)
		{
			return CalculateExtentsInParentSpace(rectTransforms, out var _);
		}

		#region ILayoutController
		void ILayoutController.SetLayoutHorizontal()
		{
			RecalculatePadding();
		}

		/// <summary>
		/// Left empty because the horizontal callback already sets the padding on all four sides.
		/// </summary>
		void ILayoutController.SetLayoutVertical()
		{ }
		#endregion
	}
}
