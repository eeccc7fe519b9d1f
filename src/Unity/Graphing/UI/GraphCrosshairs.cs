using System;
using Valvalix.Unity.UI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.UI;

namespace Valvalix.Unity.Graphing.UI
{
    /// <summary>
    ///   Adds crosshairs to a graph.
    /// </summary>
    /// <remarks>
    ///   In play mode, if <see cref="GraphCrosshairs.m_EventBased"/> is <see langword="true"/>, the crosshairs position
    ///   will be set according to the mouse pointer position when the pointer is located within the graph's
    ///   RectTransform, and the crosshairs will be left away when the pointer leaves its bounds.
    ///   If set to <see langword="false"/>, <see cref="GraphCrosshairs.cursor"/> must be set manually.
    /// </remarks>
    [ExecuteInEditMode]
    [DisallowMultipleComponent]
    [AddComponentMenu("UI/Graphing/Crosshairs")]
    [RequireComponent(typeof(RectTransform), typeof(CanvasRenderer))]
    public class GraphCrosshairs : GraphMarkup, IPointerEnterHandler, IPointerExitHandler
    {
        /// <summary>
        /// When true, only pointer events move the cursor and the cursor setter refuses writes.
        /// </summary>
        [SerializeField]
        private bool m_EventBased = true;
        [SerializeField]
        private Vector2 m_Cursor;

        /// <summary>
        /// Set on pointer enter and cleared on exit; with event-based crosshairs, no lines are
        /// drawn while this is false.
        /// </summary>
        private bool m_HasCursor;
        /// <summary>
        /// Reused buffer for GetWorldCorners, which fills exactly four entries (bottom-left,
        /// top-left, top-right, bottom-right), so nothing is allocated per pointer event.
        /// </summary>
        private Vector3[] m_WorldCorners = new Vector3[4];
        /// <summary>
        /// The camera of the pointer event that entered, which the cursor is followed with.
        /// </summary>
        private Camera m_PointerCamera;

        /// <summary>
        ///   Gets or sets the coordinates representing the crosshairs' cursor.
        /// </summary>
        /// <remarks>
        ///   Setting the cursor on an <see cref="GraphCrosshairs.eventBased"/> instance logs an error and leaves the cursor unchanged.
        /// </remarks>
        public Vector2 cursor
        {
            get => m_Cursor;
            set
            {
                // Pointer events own the cursor in this mode, so a manual write would be
                // overwritten by the next enter event.
                if (m_EventBased)
                {
                    Debug.LogError("Cannot set cursor position on an event-based crosshairs.", this);
                    return;
                }

                // Marks the graphic dirty only when the value actually changes, which avoids
                // needless mesh rebuilds.
                if (SetPropertyUtility.SetStruct(ref m_Cursor, value))
                {
                    SetAllDirty();
                }
            }
        }

        /// <summary>
        ///   Gets or sets whether the crosshairs position is automatically updated based on the mouse pointer location.
        /// </summary>
        /// <remarks>
        ///   If set to <see langword="true"/> the coordinates are updated on play mode, upon pointer events.
        ///   If set to <see langword="false"/> the crosshair cursor will only be updated when
        ///   <see cref="GraphCrosshairs.cursor"/> changes.
        /// </remarks>
        public bool eventBased
        {
            get => m_EventBased;
            set
            {
                if (SetPropertyUtility.SetStruct(ref m_EventBased, value))
                {
                    SetAllDirty();
                }
            }
        }

        /// <summary>
        ///   Gets or sets the rendering priority relative to the other types of graph markup.
        /// </summary>
        /// <remarks>
        ///   Graph markup are rendered in order of highest to lowest priority. Default priority for crosshairs is the highest (300).
        /// </remarks>
        public override int priority => 300;

        /// <summary>
        /// Converts a world-space pointer position into graph coordinates by mapping the world
        /// rectangle onto the min..max area.
        /// </summary>
        private void SetCursor(Vector3 position)
        {
            rectTransform.GetWorldCorners(m_WorldCorners);
            // Corner 0 is bottom-left and corner 2 is top-right, so together they span the whole
            // world rectangle.
            Vector2 p0 = m_WorldCorners[0];
            Vector2 p2 = m_WorldCorners[2];
            Rect legitRect = new Rect(p0, p2 - p0);
            Rect imaginaryRect = new Rect(min, max - min);
            // For example, with world x from 0 to 200 and min.x 0 and max.x 10, a pointer at world
            // x 50 gives cursor.x 2.5.
            // Only the vertices change here, and only with the cursor, so a resting pointer followed
            // every frame rebuilds nothing.
            if (SetPropertyUtility.SetStruct(ref m_Cursor, legitRect.TransferPoint(position, imaginaryRect)))
            {
                SetVerticesDirty();
            }
        }

        /// <inheritdoc />
        protected override void Update()
        {
            base.Update();

            // While the pointer is inside an event-based crosshairs, the cursor follows it.
            if (m_EventBased && m_HasCursor && RectTransformUtility.ScreenPointToWorldPointInRectangle(rectTransform, Mouse.current.position.ReadValue(), m_PointerCamera, out Vector3 pointerWorldPosition))
            {
                SetCursor(pointerWorldPosition);
            }
        }

        void IPointerEnterHandler.OnPointerEnter(PointerEventData eventData)
        {
            if (m_EventBased)
            {
                m_HasCursor = true;
                // With no button pressed there is no press camera; the entering camera is the one.
                m_PointerCamera = eventData.enterEventCamera;
                // Entering shows the crosshairs, as leaving hides them.
                SetVerticesDirty();
                // The cursor is set only when the screen point hits the rectangle plane; otherwise
                // the previous cursor is kept but is still drawn.
                if (RectTransformUtility.ScreenPointToWorldPointInRectangle(rectTransform, eventData.position, m_PointerCamera, out Vector3 pointerWorldPosition))
                {
                    SetCursor(pointerWorldPosition);
                }
            }
        }

        void IPointerExitHandler.OnPointerExit(PointerEventData eventData)
        {
            if (m_EventBased)
            {
                m_HasCursor = false;
                SetVerticesDirty();
            }
        }

        /// <summary>
        /// Draws one line across the full span, placed along axis `along` at the cursor's relative
        /// position; i selects its four-vertex block.
        /// </summary>
        private void AddCrosshair(VertexHelper vh, Vector2 offset, in Vector2 span, int axis, int i)
        {
            int along = axis;
            int across = 1 - axis;
            Vector2 min = this.min;
            Vector2 max = this.max;
            // Normalised cursor position: 0 at min and 1 at max. This divides by zero when min
            // equals max on this axis.
            float s = (m_Cursor[along] - min[along]) / (max[along] - min[along]);
            Vector2 pos = default;
            // Clamped so that a cursor at or beyond max still keeps the whole line width inside
            // the rectangle. There is no lower clamp, so a cursor below min lands outside.
            pos[along] = Mathf.Min(span[along] * s, span[along] - m_LineWidth);
            pos[across] = 0f;
            AddLine(vh, pos + offset, span[across], across, i * 4);
        }

        /// <inheritdoc />
        protected override void AddLines(Rect rect, VertexHelper vh)
        {
            // Event-based crosshairs draw nothing until the pointer has entered.
            if (m_EventBased && !m_HasCursor)
            {
                return;
            }

            Vector2 offset = default;
            // Moves the origin from the pivot to the rectangle's left edge. For example, a width
            // of 100 and pivot.x of 0.5 gives -50.
            offset.x = -rect.size.x * rectTransform.pivot.x;
            // Uses 1 - pivot.y, which puts the origin a distance of height * (1 - pivot.y) below
            // the pivot.
            offset.y = -rect.size.y * (1f - rectTransform.pivot.y);
            Vector2 span = rect.size;

            AddCrosshair(vh, offset, span, axis: 0, i: 0);
            // The second crosshair uses vertex indices 4 to 7, after the first crosshair's block.
            AddCrosshair(vh, offset, span, axis: 1, i: 1);
        }
    }
}
