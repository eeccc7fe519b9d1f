/*
 * Gives its object a fixed width and/or height in screen pixels, both as a layout element and by
 * sizing its own RectTransform. An enabled axis reports the size as both minimum and preferred,
 * with no flexible share; a disabled axis reports zero.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace Valvalix.Unity.UI
{
[AddComponentMenu("UI/Responsive Size")]
[RequireComponent(typeof(RectTransform))]
public class ResponsiveSize : UIBehaviour, ILayoutElement, ILayoutSelfController
{
	[SerializeField]
	[HideInInspector]
	private RectTransform m_Rect;
	[SerializeField]
	[HideInInspector]
	private CanvasScaler m_Scaler;

	[SerializeField]
	private bool m_Horizontal = false;
	[SerializeField]
	private float m_Width = 0;
	[SerializeField]
	private bool m_Vertical = false;
	[SerializeField]
	private float m_Height = 0;

	public float width
	{
		// Divides by the parent CanvasScaler's scale factor so the on-screen size stays constant:
		// a stored width of 200 at factor 2 gives 100 units. With no scaler, the divisor is 1.
		get => m_Width / (m_Scaler?.scaleFactor ?? 1);
		set
		{
			// A layout rebuild is marked only when the value actually changes.
			if (SetPropertyUtility.SetStruct(ref m_Width, value))
			{
				LayoutRebuilder.MarkLayoutForRebuild(m_Rect);
			}
		}
	}
	public float height
	{
		get => m_Height / (m_Scaler?.scaleFactor ?? 1);
		set
		{
			if (SetPropertyUtility.SetStruct(ref m_Height, value))
			{
				LayoutRebuilder.MarkLayoutForRebuild(m_Rect);
			}
		}
	}

	public float minWidth => m_Horizontal ? width : 0;
	public float preferredWidth => m_Horizontal ? width : 0;
	public float flexibleWidth => 0;

	public float minHeight => m_Vertical ? height : 0;
	public float preferredHeight => m_Vertical ? height : 0;
	public float flexibleHeight => 0;

	/// <summary>
	/// Priority 1 lets these values win over layout sources of lower priority on the same object.
	/// </summary>
	public int layoutPriority => 1;

	public void SetHorizontal(float size)
	{
		width = size;
	}

	public void SetVertical(float size)
	{
		height = size;
	}

	public void SetBoth(float size)
	{
		SetHorizontal(size);
		SetVertical(size);
	}

	protected override void Awake()
	{
		// This needs to be first
		base.Awake();

		m_Rect = GetComponent<RectTransform>();
		m_Scaler = GetComponentInParent<CanvasScaler>();
	}

	public void CalculateLayoutInputHorizontal() { }
	public void CalculateLayoutInputVertical() { }

	void ILayoutController.SetLayoutHorizontal()
	{
		if (m_Horizontal)
		{
			m_Rect.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, width);
		}
	}

	void ILayoutController.SetLayoutVertical()
	{
		if (m_Vertical)
		{
			m_Rect.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, height);
		}
	}
}

}
