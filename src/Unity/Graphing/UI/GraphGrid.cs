using System;
using System.Collections.Generic;
using Valvalix.Unity.UI;
using UnityEngine;
using UnityEngine.UI;

namespace Valvalix.Unity.Graphing.UI
{
    /// <summary>
    ///   Adds grids to a graph.
    /// </summary>
    /// <remarks>
    ///   The grid is constructed by laying down vertical lines for each graduation along the <paramref name="axis"/>=0 axis,
    ///   and horizontal lines for each graduation along the <paramref name="axis"/>=1 axis.
    /// </remarks>
    [ExecuteInEditMode]
    [DisallowMultipleComponent]
    [AddComponentMenu("UI/Graphing/Grid")]
    [RequireComponent(typeof(RectTransform), typeof(CanvasRenderer))]
    public class GraphGrid : GraphGraduations
    {
        /// <summary>
        /// Values are in graph coordinates, not pixels. Each one becomes a vertical line.
        /// </summary>
        [SerializeField]
        [Tooltip("Vertical lines graduating the horizontal axis.")]
        private List<float> m_HorizontalGraduations = new List<float>();
        [SerializeField]
        [Tooltip("Horizontal lines graduating the vertical axis.")]
        private List<float> m_VerticalGraduations = new List<float>();

        /// <summary>
        /// Read-only wrappers are created on first access and then cached. They are views, so they
        /// reflect later changes to the lists.
        /// </summary>
        private IReadOnlyList<float> m_HorizontalGraduationsReadOnly;
        private IReadOnlyList<float> m_VerticalGraduationsReadOnly;

        /// <summary>
        ///   Gets the graduations along the horizontal axis.
        /// </summary>
        public IReadOnlyList<float> horizontalGraduations => m_HorizontalGraduationsReadOnly ??= m_HorizontalGraduations.AsReadOnly();

        /// <summary>
        ///   Gets the graduations along the vertical axis.
        /// </summary>
        public IReadOnlyList<float> verticalGraduations => m_VerticalGraduationsReadOnly ??= m_VerticalGraduations.AsReadOnly();

        /// <summary>
        ///   Gets the graduations on <paramref name="axis"/>.
        /// </summary>
        /// <param name="axis">The graduated axis. 0 = X-axis, 1 = Y-axis.</param>
        /// <exception cref="ArgumentOutOfRangeException"><paramref name="axis"/> is different from 0 and 1.</exception>
        public IReadOnlyList<float> this[RectTransform.Axis axis]
        {
            get
            {
                // Any axis value other than Horizontal or Vertical throws.
                switch (axis)
                {
                    case RectTransform.Axis.Horizontal: return horizontalGraduations;
                    case RectTransform.Axis.Vertical: return verticalGraduations;
                    default: throw new ArgumentOutOfRangeException(nameof(axis));
                }
            }
        }

        /// <summary>
        ///   Gets the graduations described by the enum index.
        /// </summary>
        /// <param name="index">The graduated axis. 0 = X-axis, 1 = Y-axis.</param>
        /// <exception cref="IndexOutOfRangeException"><paramref name="index"/> is different from 0 and 1.</exception>
        public IReadOnlyList<float> this[int index]
        {
            get
            {
                // The integer overload follows the enum order: 0 is horizontal and 1 is vertical.
                switch (index)
                {
                    case 0: return horizontalGraduations;
                    case 1: return verticalGraduations;
                    default: throw new IndexOutOfRangeException();
                }
            }
        }

        /// <summary>
        ///   Gets the rendering priority relative to the other types of graph markup.
        /// </summary>
        /// <remarks>
        ///   Graph markup are rendered in order of highest to lowest priority. Default priority for grids is the lowest (110).
        /// </remarks>
        public override int priority => 110;

        /// <summary>
        /// Returns the mutable backing list, for this class's own edits only.
        /// </summary>
        private List<float> GetGraduations(RectTransform.Axis axis)
        {
            switch (axis)
            {
                case RectTransform.Axis.Horizontal: return m_HorizontalGraduations;
                case RectTransform.Axis.Vertical: return m_VerticalGraduations;
                default: throw new ArgumentOutOfRangeException(nameof(axis));
            }
        }

        /// <summary>
        ///   <para>Adds one graduation to render on the given graph axis.</para>
        /// </summary>
        /// <param name="axis">Which axis the graduation is defined for.</param>
        /// <param name="value">Graduation point, in coordinate space.</param>
        /// <remarks>
        ///   <para>For overridable behaviors, see <see cref="GraphGrid.GetGraduationsAlongAxis"/> in use by <see cref="GraphRenderer"/>. This can only alter the data stored in the graduation list for this axis.</para>
        /// </remarks>
        public void AddGraduation(RectTransform.Axis axis, float value)
        {
            // Duplicates are allowed and each one draws its own line. Values are not sorted.
            GetGraduations(axis).Add(value);
            SetAllDirty();
        }

        /// <summary>
        ///   <para>Adds all graduations in an enumeration to render on the given graph axis.</para>
        /// </summary>
        /// <param name="axis">Which axis the graduation is defined for.</param>
        /// <param name="values">A collection of graduation points, in coordinate space.</param>
        /// <remarks>
        ///   <para>For overridable behaviors, see <see cref="GraphGrid.GetGraduationsAlongAxis"/> in use by <see cref="GraphRenderer"/>. This can only alter the data stored in the graduation list for this axis.</para>
        /// </remarks>
        public void AddGraduations(RectTransform.Axis axis, IEnumerable<float> values)
        {
            // A null collection makes AddRange throw, unlike SetGraduations, which treats null as
            // empty.
            GetGraduations(axis).AddRange(values);
            SetAllDirty();
        }

        /// <summary>
        ///   <para>Adds all graduations in an enumeration to render on the given graph axis.</para>
        /// </summary>
        /// <param name="axis">Which axis the graduation is defined for.</param>
        /// <param name="values">A synchronous array of graduation points, in coordinate space.</param>
        /// <remarks>
        ///   <para>For overridable behaviors, see <see cref="GraphGrid.GetGraduationsAlongAxis"/> in use by <see cref="GraphRenderer"/>. This can only alter the data stored in the graduation list for this axis.</para>
        /// </remarks>
        public void AddGraduations(RectTransform.Axis axis, params float[] values)
        {
            // The cast sends the call to the IEnumerable overload instead of calling this method
            // again.
            AddGraduations(axis, (IEnumerable<float>)values);
        }

        /// <summary>
        ///   <para>Changes one stored graduation value.</para>
        /// </summary>
        /// <param name="axis">Which axis the graduation is defined for.</param>
        /// <param name="index">The index of the changed graduation, in the enumeration obtained by <see cref="GraphGrid.GetGraduationsAlongAxis"/>. Must not be the same as presented by <see cref="GraphRenderer"/>, depending on how the behavior is overridden.</param>
        /// <param name="value">Graduation point, in coordinate space.</param>
        /// <remarks>
        ///   <para>For overridable behaviors, see <see cref="GraphGrid.GetGraduationsAlongAxis"/> in use by <see cref="GraphRenderer"/>. This can only alter the data stored in the graduation list for this axis.</para>
        /// </remarks>
        public void SetGraduation(RectTransform.Axis axis, int index, float value)
        {
            List<float> graduations = GetGraduations(axis);
            // Throws when the index is outside the stored list. The index refers to the local
            // list, not the source's list.
            float current = graduations[index];
            // Compares against a copy, so the list is written and the graphic marked dirty only
            // when the value differs.
            if (SetPropertyUtility.SetStruct(ref current, value))
            {
                graduations[index] = value;

                SetAllDirty();
            }
        }

        /// <summary>
        ///   <para>Changes all stored graduations to another enumeration.</para>
        /// </summary>
        /// <param name="axis">Which axis the graduation is defined for.</param>
        /// <param name="values">A collection of graduation points, in coordinate space.</param>
        /// <remarks>
        ///   <para>For overridable behaviors, see <see cref="GraphGrid.GetGraduationsAlongAxis"/> in use by <see cref="GraphRenderer"/>. This can only alter the data stored in the graduation list for this axis.</para>
        /// </remarks>
        public void SetGraduations(RectTransform.Axis axis, IEnumerable<float> values)
        {
            List<float> graduations = GetGraduations(axis);
            // Clears first, so a null collection leaves the axis with no graduations.
            graduations.Clear();
            if (values != null)
                graduations.AddRange(values);

            SetAllDirty();
        }

        /// <summary>
        ///   <para>Changes all stored graduations to another enumeration.</para>
        /// </summary>
        /// <param name="axis">Which axis the graduation is defined for.</param>
        /// <param name="values">A synchronous array of graduation points, in coordinate space.</param>
        /// <remarks>
        ///   <para>For overridable behaviors, see <see cref="GraphGrid.GetGraduationsAlongAxis"/> in use by <see cref="GraphRenderer"/>. This can only alter the data stored in the graduation list for this axis.</para>
        /// </remarks>
        public void SetGraduations(RectTransform.Axis axis, params float[] values)
        {
            SetGraduations(axis, (IEnumerable<float>)values);
        }

        /// <summary>
        ///   <para>Empties the list of graduations.</para>
        /// </summary>
        /// <param name="axis">Which list of graduations to target.</param>
        public void ClearGraduations(RectTransform.Axis axis)
        {
            GetGraduations(axis).Clear();
            SetAllDirty();
        }

        /// <summary>
        ///   <para>Empties both the horizontal and the vertical list of graduations.</para>
        /// </summary>
        public void ClearGraduations()
        {
            m_HorizontalGraduations.Clear();
            m_VerticalGraduations.Clear();

            SetAllDirty();
        }

        /// <summary>
        /// Writes lines for the graduations on one axis, starting at vertex block ii. Returns how
        /// many lines were drawn, so the next axis can continue after them.
        /// </summary>
        private int AddGraduations(VertexHelper vh, in Vector2 offset, in Vector2 span, int axis, int ii)
        {
            // Reads through GetGraduationsAlongAxis (the integer extension), so an external
            // graduations source is used when one is set.
            IReadOnlyList<float> graduations = this.GetGraduations(axis);
            int along = axis;
            int across = 1 - axis;
            Vector2 min = this.min;
            Vector2 max = this.max;
            int gi = 0;
            for (int i = 0; i < graduations.Count; i++)
            {
                // Relative position from 0 to 1 between min and max. For example, with min 0, max
                // 10 and a value of 5, s is 0.5.
                float s = (graduations[i] - min[along]) / (max[along] - min[along]);
                // When truncation is off, out-of-range values are drawn outside the rectangle,
                // except that values above max are clamped to the far edge.
                if (m_TruncateGraduations && (s > 1f || s < 0f))
                    continue;
                Vector2 pos = default;
                pos[along] = Mathf.Min(span[along] * s, span[along] - m_LineWidth);
                pos[across] = 0f;
                AddLine(vh, pos + offset, span[across], across, (ii + gi) * 4);
                // Counts only the lines actually written, so vertex indices stay contiguous when
                // values are skipped.
                gi++;
            }
            return gi;
        }

        /// <inheritdoc />
        protected override void AddLines(Rect rect, VertexHelper vh)
        {
            Vector2 offset = default;
            offset.x = -rect.size.x * rectTransform.pivot.x;
            offset.y = -rect.size.y * rectTransform.pivot.y;
            Vector2 span = rect.size;
            // Vertical lines come first; the horizontal lines are indexed after them.
            int ii = AddGraduations(vh, offset, span, 0, 0);
            AddGraduations(vh, offset, span, 1, ii);
        }

        /// <inheritdoc />
        protected override IReadOnlyList<float> GetGraduationsSelf(RectTransform.Axis axis) => this[axis];
        /// <inheritdoc />
        public override bool IsDefinedAlongAxis(RectTransform.Axis axis) => true;
        /// <inheritdoc />
        public override bool IsFullSpanAlongAxis(RectTransform.Axis axis) => true;
    }
}
