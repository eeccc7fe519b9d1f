using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;

namespace Valvalix.Unity.Graphing.UI
{
    /// <summary>
    ///   A <see cref="GraphMarkup"/> to graduate a graph axis using a number series on each axis.
    /// </summary>
    public abstract class GraphGraduations : GraphMarkup, IGraduations
    {
        /// <summary>
        /// The old serialized names keep data saved under earlier field names. When true,
        /// graduations outside min..max are skipped.
        /// </summary>
        [SerializeField]
        [FormerlySerializedAs("m_LimitGraduations")]
        [FormerlySerializedAs("m_Limit")]
        protected bool m_TruncateGraduations = true;
        [SerializeField]
        private ObjectReference<IGraduations> m_GraduationsSource;

        /// <summary>
        ///   Gets or sets the <see cref="IGraduations"/> object that determines what graduations will be presented on what axis.
        /// </summary>
        public IGraduations graduationsSource
        {
            // The source reference may resolve to null, in which case this object's own
            // graduations are used.
            get => m_GraduationsSource.value;
            set => m_GraduationsSource.value = value;
        }

        /// <inheritdoc/>
        /// <returns>
        ///   <para>An enumeration of the unchanging graduation series associated with <paramref name="axis"/>.</para>
        /// </returns>
        /// <remarks>
        ///   <para>Some graduations may be out of bounds.</para>
        /// </remarks>
        public IReadOnlyList<float> GetGraduationsAlongAxis(RectTransform.Axis axis)
        {
            // A non-null external source always takes precedence over the local lists, even when
            // its list is empty.
            IGraduations graduations = m_GraduationsSource.value;
            // The fallback applies only when the source is null or returns null.
            return graduations?.GetGraduationsAlongAxis(axis) ?? GetGraduationsSelf(axis);
        }

        /// <summary>
        ///   Gets the graduations associated with the local graduation object on a given axis.
        /// </summary>
        protected abstract IReadOnlyList<float> GetGraduationsSelf(RectTransform.Axis axis);

        /// <inheritdoc />
        public abstract bool IsDefinedAlongAxis(RectTransform.Axis axis);
        /// <inheritdoc />
        public abstract bool IsFullSpanAlongAxis(RectTransform.Axis axis);
    }
}
