/*
 * Lets the pointer drag a RectTransform around inside its parent. The drag begins, updates and
 * ends through the EventSystem handlers, which forward the pointer screen position to the public
 * BeginDrag, UpdateDrag and EndDrag. Those methods can also be called directly to drive a drag
 * from code. Each step offsets the rect from where it stood when the drag began.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Valvalix.Unity.UI
{
    [DisallowMultipleComponent]
    [RequireComponent(typeof(RectTransform))]
    public class Draggable : Selectable, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        [SerializeField, HideInInspector]
        private RectTransform m_RectTransform;

        /// <summary>
        /// m_IsDragging gates ApplyDrag, so Update and End calls made outside a begun drag do
        /// nothing.
        /// </summary>
        private bool m_IsDragging;
        /// <summary>
        /// The start values are captured once per drag, so every update is measured from the same
        /// origin rather than building up per-frame deltas.
        /// </summary>
        private Vector2 m_RectStartPosition;
        private Vector2 m_DragStartPosition;

        protected override void Awake()
        {
            base.Awake();

            m_RectTransform = GetComponent<RectTransform>();
        }

        private void PrepareDrag()
        {

        }

        public void BeginDrag(Vector2 position)
        {
            PrepareDrag();

            m_RectStartPosition = m_RectTransform.localPosition;
            m_DragStartPosition = position;
            
            m_IsDragging = true;

            // The first application has zero displacement, so the rect stays put but is reassigned
            // from the captured start.
            ApplyDrag(position);
        }

        public void UpdateDrag(Vector2 position)
        {
            ApplyDrag(position);
        }

        public void EndDrag(Vector2 position)
        {
            // The final position is applied before the flag is cleared; clearing it first would
            // drop the last movement.
            ApplyDrag(position);

            m_IsDragging = false;
        }

        /// <summary>
        /// Displacement is in screen pixels, turned into the parent's local units before it is
        /// added to localPosition; under a canvas scaled by 2, a pointer moving 10 px right moves
        /// the rect 5 local units right.
        /// </summary>
        private void ApplyDrag(Vector2 position)
        {
            if (m_IsDragging)
            {
                Vector2 displacement = m_RectTransform.parent.worldToLocalMatrix.MultiplyVector(position - m_DragStartPosition);
                m_RectTransform.localPosition = m_RectStartPosition + displacement;
            }
        }

        void IBeginDragHandler.OnBeginDrag(PointerEventData eventData)
        {
            BeginDrag(eventData.position);
        }

        void IDragHandler.OnDrag(PointerEventData eventData)
        {
            UpdateDrag(eventData.position);
        }

        void IEndDragHandler.OnEndDrag(PointerEventData eventData)
        {
            EndDrag(eventData.position);
        }
    }
}
