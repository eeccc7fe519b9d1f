/*
 * Keeps this RectTransform placed as if it were a child of a source RectTransform with its own
 * stored anchors, pivot, size and position, while it stays under its real parent. Constrain runs
 * every LateUpdate, also in edit mode and late in the execution order, and whenever a setter or
 * source change alters a value. It reparents the object under the source, applies the stored
 * placement, then reparents back while keeping the world rect and restores the sibling index and
 * scale. Axes that are switched off get their earlier values back afterwards.
 */
using Valvalix.Unity.UI;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Valvalix.Unity.UI {
	[ExecuteInEditMode]
	[DefaultExecutionOrder(1000)]
	[RequireComponent(typeof(RectTransform))]
	public class RectConstraint : UIBehaviour {
		/// <summary>
		/// Cached in Awake.
		/// </summary>
		[SerializeField, HideInInspector] private RectTransform m_RectTransform;
		[SerializeField] private RectTransform m_Source;

		/// <summary>
		/// Holds a z component, which is only applied when m_Depth is set.
		/// </summary>
		[SerializeField] private Vector3 m_AnchoredPosition = Vector2.zero;
		[SerializeField] private Vector2 m_SizeDelta = Vector2.zero;
		[SerializeField, LabelText("Min")] private Vector2 m_AnchorMin = Vector2.zero;
		[SerializeField, LabelText("Max")] private Vector2 m_AnchorMax = Vector2.one;
		[SerializeField] private Vector2 m_Pivot = new Vector2(0.5f, 0.5f);

		/// <summary>
		/// When false, or when no source is set, Constrain leaves the transform alone.
		/// </summary>
		[SerializeField] private bool m_ConstraintActive = true;
		[SerializeField, Indent] private bool m_Horizontal = true;
		[SerializeField, Indent] private bool m_Vertical = true;
		[SerializeField, Indent] private bool m_Depth = false;

		public RectTransform rectTransform => m_RectTransform;

		protected override void Awake() {
			base.Awake();
			m_RectTransform = GetComponent<RectTransform>();
		}

		public Vector3 anchoredPosition {
			get => m_AnchoredPosition;
			set {
				// Constrain runs only when SetStruct reports that the value changed.
				if (SetPropertyUtility.SetStruct(ref m_AnchoredPosition, value)) {
					Constrain();
				}
			}
		}

		public Vector2 sizeDelta {
			get => m_SizeDelta;
			set {
				if (SetPropertyUtility.SetStruct(ref m_SizeDelta, value)) {
					Constrain();
				}
			}
		}

		public Vector2 anchorMin {
			get => m_AnchorMin;
			set {
				if (SetPropertyUtility.SetStruct(ref m_AnchorMin, value)) {
					Constrain();
				}
			}
		}

		public Vector2 anchorMax {
			get => m_AnchorMax;
			set {
				if (SetPropertyUtility.SetStruct(ref m_AnchorMax, value)) {
					Constrain();
				}
			}
		}

		public Vector2 pivot {
			get => m_Pivot;
			set {
				if (SetPropertyUtility.SetStruct(ref m_Pivot, value)) {
					Constrain();
				}
			}
		}

		public void SetSource(RectTransform source) {
			m_Source = source;
			Constrain();
		}

		/// <summary>
		/// Copies the stored constraint values, not the transform's live placement.
		/// </summary>
		public RectTransformPlacement GetPlacement() {
			RectTransformPlacement placement;
			placement.anchoredPosition3D = m_AnchoredPosition;
			placement.sizeDelta = m_SizeDelta;
			placement.anchorMin = m_AnchorMin;
			placement.anchorMax = m_AnchorMax;
			placement.pivot = m_Pivot;
			return placement;
		}

		public void SetPlacement(RectTransformPlacement placement) {
			SetPlacementInternal(placement);
			Constrain();
		}

		private void SetPlacementInternal(RectTransformPlacement placement) {
			m_AnchoredPosition = placement.anchoredPosition3D;
			m_SizeDelta = placement.sizeDelta;
			m_AnchorMin = placement.anchorMin;
			m_AnchorMax = placement.anchorMax;
			m_Pivot = placement.pivot;
		}

		/// <summary>
		/// Stores the placement without constraining, so SetSource applies placement and source in
		/// one Constrain.
		/// </summary>
		public void SetSourceWithPlacement(RectTransform source, RectTransformPlacement placement) {
			SetPlacementInternal(placement);
			SetSource(source);
		}

		protected virtual void LateUpdate() {
			Constrain();
		}

		protected void Constrain() {
			if (m_ConstraintActive && m_Source != null) {
				// Parent, sibling index and scale are recorded because the reparenting round trip
				// below can alter them.
				var originalParent = rectTransform.parent;
				var originalSibling = rectTransform.GetSiblingIndex();
				var originalScale = rectTransform.localScale;

				// Snapshot of the live placement, restored on any axis that is not constrained.
				var tmpPivot = m_RectTransform.pivot;
				var tmpAnchoredPosition3D = m_RectTransform.anchoredPosition3D;
				var tmpAnchorMin = m_RectTransform.anchorMin;
				var tmpAnchorMax = m_RectTransform.anchorMax;
				var tmpSizeDelta = m_RectTransform.sizeDelta;

				m_RectTransform.pivot = m_Pivot;
				// worldPositionStays false makes the stored values take effect in the source's
				// space.
				rectTransform.SetParent(m_Source, false);
				m_RectTransform.anchoredPosition3D = m_AnchoredPosition;
				m_RectTransform.anchorMin = m_AnchorMin;
				m_RectTransform.anchorMax = m_AnchorMax;
				m_RectTransform.sizeDelta = m_SizeDelta;
				// worldPositionStays true keeps the resulting world rect while converting it into
				// the original parent's space. Local scale is restored afterwards because that
				// conversion can change it.
				rectTransform.SetParent(originalParent, true);
				rectTransform.SetSiblingIndex(originalSibling);
				rectTransform.localScale = originalScale;

				// Without depth, z goes back to its value from before the constraint.
				if (!m_Depth) {
					m_RectTransform.anchoredPosition3D = new Vector3(
						m_RectTransform.anchoredPosition.x,
						m_RectTransform.anchoredPosition.y,
						tmpAnchoredPosition3D.z
					);
				}

				// With horizontal off, every x component returns to its snapshot value.
				if (!m_Horizontal) {
					m_RectTransform.pivot = new Vector2(
						tmpPivot.x,
						m_RectTransform.pivot.y
					);
					m_RectTransform.anchoredPosition = new Vector2(
						tmpAnchoredPosition3D.x,
						m_RectTransform.anchoredPosition.y
					);
					m_RectTransform.anchorMin = new Vector2(
						tmpAnchorMin.x,
						m_RectTransform.anchorMin.y
					);
					m_RectTransform.anchorMax = new Vector2(
						tmpAnchorMax.x,
						m_RectTransform.anchorMax.y
					);
					m_RectTransform.sizeDelta = new Vector2(
						tmpSizeDelta.x,
						m_RectTransform.sizeDelta.y
					);
				}

				// With vertical off, every y component returns to its snapshot value.
				if (!m_Vertical) {
					m_RectTransform.pivot = new Vector2(
						m_RectTransform.pivot.x,
						tmpPivot.y
					);
					m_RectTransform.anchoredPosition = new Vector2(
						m_RectTransform.anchoredPosition.x,
						tmpAnchoredPosition3D.y
					);
					m_RectTransform.anchorMin = new Vector2(
						m_RectTransform.anchorMin.x,
						tmpAnchorMin.y
					);
					m_RectTransform.anchorMax = new Vector2(
						m_RectTransform.anchorMax.x,
						tmpAnchorMax.y
					);
					m_RectTransform.sizeDelta = new Vector2(
						m_RectTransform.sizeDelta.x,
						tmpSizeDelta.y
					);
				}
			}
		}
	}
}
