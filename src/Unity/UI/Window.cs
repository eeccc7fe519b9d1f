/*
 * Builds a canvas-based window from stacking, dragging, expanding, folding, docking and
 * double-click components. It caches these components once and forwards the window's own interface
 * calls to them. Setup runs on Awake and is recorded in a serialized flag, so a saved instance
 * keeps its cached references instead of looking them up again.
 */
namespace Valvalix.Unity.UI
{
	using UnityEngine;
	using UnityEngine.EventSystems;
	using UnityEngine.UI;

	[DisallowMultipleComponent]
	[RequireComponent(typeof(Canvas))]
	[RequireComponent(typeof(GraphicRaycaster))]
	[RequireComponent(typeof(Stackable))]
	[RequireComponent(typeof(Draggable))]
	[RequireComponent(typeof(Expandable))]
	[RequireComponent(typeof(Foldable))]
	[RequireComponent(typeof(Dockable))]
	[RequireComponent(typeof(DoubleClick))]
	public class Window : UIBehaviour, IStackable, IExpandable, IFoldable, IDockable
	{

		[SerializeField]
		[HideInInspector]
		private RectTransform m_RectTransform;
		[SerializeField]
		[HideInInspector]
		private Canvas m_Canvas;
		[SerializeField]
		[HideInInspector]
		private Stackable m_Stackable;
		[SerializeField]
		[HideInInspector]
		private Draggable m_Draggable;
		[SerializeField]
		[HideInInspector]
		private Expandable m_Expandable;
		[SerializeField]
		[HideInInspector]
		private Foldable m_Foldable;
		[SerializeField]
		[HideInInspector]
		private Dockable m_Dockable;
		[SerializeField]
		[HideInInspector]
		private DoubleClick m_DoubleClick;
		/// <summary>
		/// Resizable is not among the required components, so this reference can be null.
		/// </summary>
		[SerializeField]
		[HideInInspector]
		private Resizable m_Resizable;
		[SerializeField]
		private RectTransform m_ContentRect;
		[SerializeField]
		[HideInInspector]
		private bool m_DidSetupComponents = false;

		/// <summary>
		/// Falls back to the window's own RectTransform when no separate content area is assigned.
		/// </summary>
		public RectTransform contentRect => m_ContentRect != null ? m_ContentRect : m_RectTransform;

		public bool isExpanded => ((IExpandable)m_Expandable).isExpanded;
		public bool isFolded => ((IFoldable)m_Foldable).isFolded;
		public bool isDocked => ((IDockable)m_Dockable).isDocked;
		
		protected override void Awake()
		{
			base.Awake();
			SetupComponents();
		}
		private void SetupComponents()
		{
			if (!m_DidSetupComponents)
			{
				m_RectTransform = GetComponent<RectTransform>();
				// A pivot of (0, 1) puts the window's reference point at its top-left corner.
				m_RectTransform.pivot = new Vector2(0f, 1f);
				m_Canvas = GetComponent<Canvas>();
				m_Canvas.pixelPerfect = true;
				m_Stackable = GetComponent<Stackable>();
				m_Draggable = GetComponent<Draggable>();
				m_Foldable = GetComponent<Foldable>();
				m_Dockable = GetComponent<Dockable>();
				m_Expandable = GetComponent<Expandable>();
				m_DoubleClick = GetComponent<DoubleClick>();
				// Hooks a double click to toggle the expanded state through
				// RequirePersistentListener.
				m_DoubleClick.onDoubleClick.RequirePersistentListener(m_Expandable.ToggleExpanded);
				m_Resizable = GetComponent<Resizable>();
				// Once this is set, later Awake calls skip the block, and components changed
				// afterwards leave the cached references as they were.
				m_DidSetupComponents = true;
			}
		}

		public void BringToTop()
		{
			((IStackable)m_Stackable).BringToTop();
		}
		public void Expand()
		{
			((IExpandable)m_Expandable).Expand();
		}
		public void Collapse()
		{
			((IExpandable)m_Expandable).Collapse();
		}
		public void ToggleExpanded()
		{
			m_Expandable.ToggleExpanded();
		}
		public void Fold()
		{
			((IFoldable)m_Foldable).Fold();
		}
		public void Unfold()
		{
			((IFoldable)m_Foldable).Unfold();
		}

		/// <summary>
		/// Docking comes in two forms, into a layout group at a given order or into a container at
		/// a placement; Float is forwarded to the Dockable component the same way.
		/// </summary>
		public void Dock(LayoutGroup group, int order)
		{
			((IDockable)m_Dockable).Dock(group, order);
		}
		public void Dock(RectTransform container, RectTransformPlacement placement)
		{
			((IDockable)m_Dockable).Dock(container, placement);
		}
		public void Float()
		{
			((IDockable)m_Dockable).Float();
		}
	}
}
