/*
 * Lets the user resize a target RectTransform by dragging this handle, which pins itself along an
 * edge or corner of its parent. Drag events call BeginResize, UpdateResize and EndResize. These
 * share the saved start position, size and pivot, so nothing resizes until BeginResize has run.
 * Each step turns the pointer movement into a size change for the chosen attachment and clamps it
 * to the target's layout minimum. As a layout self controller, the handle also places and sizes
 * its own RectTransform.
 */
using UnityEngine;
using UnityEngine.UI;
using Valvalix.Unity;
using UnityEngine.EventSystems;

namespace Valvalix.Unity.UI
{

[DisallowMultipleComponent]
[RequireComponent(typeof(RectTransform))]
public class ResizeHandle : Selectable, IBeginDragHandler, IDragHandler, IEndDragHandler, ILayoutSelfController
{
	[SerializeField]
	[HideInInspector]
	private RectTransform m_RectTransform;
	[SerializeField]
	private RectTransform m_Target;
	[SerializeField]
	private float m_Size = 10;
	[SerializeField]
	private EdgeCorner m_Attachment = EdgeCorner.LowerRight;

	private Vector2 m_TargetStartPivot;
	private Vector2 m_TargetStartSize;

	private Vector2 m_DragStartPosition;
	private bool m_IsDragging = false;

	private DrivenRectTransformTracker m_Tracker;

	protected override void Awake()
	{
		// This needs to be first
		base.Awake();

		GetComponents();
	}

	/// <summary>
	/// The target is a Resizable found on this object or an ancestor if there is one; otherwise it
	/// is the target set in the inspector, or, if none is set, the direct parent.
	/// </summary>
	private void GetComponents()
	{
		m_RectTransform = GetComponent<RectTransform>();

		Resizable resizable = GetComponentInParent<Resizable>();
		if (resizable != null)
		{
			m_Target = resizable.GetComponent<RectTransform>();
		} else if (m_Target == null)
		{
			m_Target = m_RectTransform.parent as RectTransform;
		}
	}

	/// <summary>
	/// Saves the old pivot and size, then moves the target's pivot to the side opposite the
	/// attachment, so size changes grow from that fixed side.
	/// </summary>
	public void BeginResize(Vector2 position)
	{
		m_TargetStartPivot = m_Target.pivot;
		m_TargetStartSize = m_Target.sizeDelta;

		Vector2 pivot = m_Attachment.GetOppositePivot();
		m_Target.SetPivotWithCurrentPosition(pivot);

		// Every later delta is measured from this point; the call below applies a zero delta,
		// which gives the start size clamped to the minimum.
		m_DragStartPosition = position;
		m_IsDragging = true;

		ApplyResize(position);
	}

	public void UpdateResize(Vector2 position)
	{
		ApplyResize(position);
	}

	public void EndResize(Vector2 position)
	{
		ApplyResize(position);

		// Restores the pre-drag pivot; clearing the flag makes ApplyResize do nothing until the
		// next BeginResize.
		m_Target.SetPivotWithCurrentPosition(m_TargetStartPivot);

		m_IsDragging = false;
	}

	/// <summary>
	/// Screen y grows upward, so lower and left attachments negate their axis to make outward drags
	/// grow the size, and edge attachments zero the axis they do not move. For LowerRight, a drag
	/// of (30, -20) becomes (30, 20). Attachments without a case pass the delta through unchanged.
	/// </summary>
	private Vector2 PositionDeltaToSizeDelta(Vector2 delta)
	{
		switch (m_Attachment)
		{
			case EdgeCorner.Upper:
				delta.x = 0;
				break;
			case EdgeCorner.Lower:
				delta.x = 0;
				delta.y *= -1;
				break;
			case EdgeCorner.Left:
				delta.x *= -1;
				delta.y = 0;
				break;
			case EdgeCorner.Right:
				delta.y = 0;
				break;
			case EdgeCorner.UpperLeft:
				delta.x *= -1;
				break;
			case EdgeCorner.LowerLeft:
				delta.x *= -1;
				delta.y *= -1;
				break;
			case EdgeCorner.LowerRight:
				delta.y *= -1;
				break;
		}
		return delta;
	}

	private void ApplyResize(Vector2 position)
	{
		if (m_IsDragging && m_Target != null)
		{
			var delta = position - m_DragStartPosition;

			delta = PositionDeltaToSizeDelta(delta);

			Vector2 minSize;
			minSize.x = LayoutUtility.GetMinSize(m_Target, 0);
			minSize.y = LayoutUtility.GetMinSize(m_Target, 1);

			// Each event computes the size fresh as start size plus total delta rather than adding
			// up steps, then raises each axis to the target's layout minimum.
			var size = m_TargetStartSize + delta;
			size.x = Mathf.Max(size.x, minSize.x);
			size.y = Mathf.Max(size.y, minSize.y);

			m_Target.sizeDelta = size;
		}
	}

	void IBeginDragHandler.OnBeginDrag(PointerEventData eventData)
	{
		BeginResize(eventData.position);
	}

	void IDragHandler.OnDrag(PointerEventData eventData)
	{
		UpdateResize(eventData.position);
	}

	void IEndDragHandler.OnEndDrag(PointerEventData eventData)
	{
		EndResize(eventData.position);
	}

	/// <summary>
	/// Pins the handle to the left or right edge with width m_Size, or stretches it across the full
	/// width for other attachments; the x offset is always zeroed.
	/// </summary>
	void ILayoutController.SetLayoutHorizontal()
	{
		if (m_Attachment.Is(EdgeCorner.Left))
		{
			m_RectTransform.pivot = new Vector2(0, m_RectTransform.pivot.y);
			m_RectTransform.anchorMin = new Vector2(0, m_RectTransform.anchorMin.y);
			m_RectTransform.anchorMax = new Vector2(0, m_RectTransform.anchorMax.y);
			m_RectTransform.sizeDelta = new Vector2(m_Size, m_RectTransform.sizeDelta.y);
		}
		else if (m_Attachment.Is(EdgeCorner.Right))
		{
			m_RectTransform.pivot = new Vector2(1, m_RectTransform.pivot.y);
			m_RectTransform.anchorMin = new Vector2(1, m_RectTransform.anchorMin.y);
			m_RectTransform.anchorMax = new Vector2(1, m_RectTransform.anchorMax.y);
			m_RectTransform.sizeDelta = new Vector2(m_Size, m_RectTransform.sizeDelta.y);
		}
		else
		{
			m_RectTransform.pivot = new Vector2(0.5f, m_RectTransform.pivot.y);
			m_RectTransform.anchorMin = new Vector2(0, m_RectTransform.anchorMin.y);
			m_RectTransform.anchorMax = new Vector2(1, m_RectTransform.anchorMax.y);
			m_RectTransform.sizeDelta = new Vector2(0, m_RectTransform.sizeDelta.y);
		}

		m_RectTransform.anchoredPosition = new Vector2(0, m_RectTransform.anchoredPosition.y);

		// Marks these x properties as driven by this component.
		m_Tracker.Add(this, m_RectTransform, DrivenTransformProperties.SizeDeltaX | DrivenTransformProperties.PivotX | DrivenTransformProperties.AnchoredPositionX | DrivenTransformProperties.AnchorMinX | DrivenTransformProperties.AnchorMaxX);
	}

	void ILayoutController.SetLayoutVertical()
	{
		if (m_Attachment.Is(EdgeCorner.Lower))
		{
			m_RectTransform.pivot = new Vector2(m_RectTransform.pivot.x, 0);
			m_RectTransform.anchorMin = new Vector2(m_RectTransform.anchorMin.x, 0);
			m_RectTransform.anchorMax = new Vector2(m_RectTransform.anchorMax.x, 0);
			m_RectTransform.sizeDelta = new Vector2(m_RectTransform.sizeDelta.x, m_Size);
		}
		else if (m_Attachment.Is(EdgeCorner.Upper))
		{
			m_RectTransform.pivot = new Vector2(m_RectTransform.pivot.x, 1);
			m_RectTransform.anchorMin = new Vector2(m_RectTransform.anchorMin.x, 1);
			m_RectTransform.anchorMax = new Vector2(m_RectTransform.anchorMax.x, 1);
			m_RectTransform.sizeDelta = new Vector2(m_RectTransform.sizeDelta.x, m_Size);
		}
		else
		{
			m_RectTransform.pivot = new Vector2(m_RectTransform.pivot.x, 0.5f);
			m_RectTransform.anchorMin = new Vector2(m_RectTransform.anchorMin.x, 0);
			m_RectTransform.anchorMax = new Vector2(m_RectTransform.anchorMax.x, 1);
			m_RectTransform.sizeDelta = new Vector2(m_RectTransform.sizeDelta.x, 0);
		}

		m_RectTransform.anchoredPosition = new Vector2(m_RectTransform.anchoredPosition.x, 0);

		m_Tracker.Add(this, m_RectTransform, DrivenTransformProperties.SizeDeltaY | DrivenTransformProperties.PivotY | DrivenTransformProperties.AnchoredPositionY | DrivenTransformProperties.AnchorMinY | DrivenTransformProperties.AnchorMaxY);
	}
}

}
