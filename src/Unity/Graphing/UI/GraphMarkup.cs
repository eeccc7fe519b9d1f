using Valvalix.Unity.UI;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Valvalix.Unity.Graphing.UI
{
    /// <summary>
    ///   An extension to <see cref="RawImage"/> that can be used to display minimalistic vertex mesh with a texture.
    /// </summary>
    public abstract partial class GraphMarkup : RawImage, IArea, IMarkup
    {
        /// <summary>
        /// When this reference resolves to an area, that area's bounds replace the serialized m_Min
        /// and m_Max.
        /// </summary>
        [SerializeField]
        private ObjectReference<IArea> m_AreaSource;
        [SerializeField]
        private Vector2 m_Min;
        [SerializeField]
        private Vector2 m_Max;
        [SerializeField]
        protected float m_LineWidth = 1f;
        /// <summary>
        /// Dotted patterns use a generated texture; solid lines use the white texture.
        /// </summary>
        [SerializeField]
        protected Valvalix.Unity.UI.LinePattern m_LinePattern = Valvalix.Unity.UI.LinePattern.Solid();

        private bool m_TextureIsDirty;

        /// <summary>
        ///   Gets the rendering priority relative to the other types of graph markup.
        /// </summary>
        /// <remarks>
        ///   Graph markup are rendered in order of highest to lowest priority.
        /// </remarks>
        public abstract int priority { get; }

        /// <summary>
        ///   <para>Adds vertices at the provided offset to the mesh provided by <see cref="Graphic.OnFillVBO"/>.</para>
        /// </summary>
        /// <param name="rect">The bounds of the local RectTransform.</param>
        /// <param name="vh">Vertex helper to write the Mesh to.</param>
        protected abstract void AddLines(Rect rect, VertexHelper vh);

        /// <summary>
        ///   Invoked each time the vertices of this markup are set dirty.
        /// </summary>
        public event UnityAction onSetDirty;

        /// <summary>
        ///   Gets and sets the width of the markup's lines, in pixels.
        /// </summary>
        public float lineWidth
        {
            get => m_LineWidth;
            set
            {
                if (SetPropertyUtility.SetStruct(ref m_LineWidth, value))
                    SetAllDirty();
            }
        }

        /// <summary>
        ///   Gets and sets the <see cref="IArea"/> interface which bounds will be shown by this <see cref="GraphMarkup"/>.
        /// </summary>
        public IArea areaSource
        {
            get => m_AreaSource.value;
            set => m_AreaSource.value = value;
        }

        /// <summary>
        ///   <para>Gets and sets the lower bounds of this graph area.</para>
        /// </summary>
        public Vector2 min
        {
            // The setter writes only the local field, so it has no visible effect while an area
            // source is set.
            get => m_AreaSource.value?.min ?? m_Min;
            set
            {
                if (SetPropertyUtility.SetStruct(ref m_Min, value))
                    SetAllDirty();
            }
        }

        /// <summary>
        ///   <para>Gets and sets the upper bounds of this graph area.</para>
        /// </summary>
        public Vector2 max
        {
            get => m_AreaSource.value?.max ?? m_Max;
            set
            {
                if (SetPropertyUtility.SetStruct(ref m_Max, value))
                    SetAllDirty();
            }
        }

        /// <summary>
        ///   <para>Invokes <see cref="onSetDirty"/> after marking the vertices dirty for the Mesh rebuild.</para>
        /// </summary>
        /// <remarks>
        ///   <para>The events from <see cref="onSetDirty"/> are iterated in Try-catch blocks, so exception in the callbacks will not break other callbacks. Exceptions are logged as errors.</para>
        /// </remarks>
        public override void SetVerticesDirty()
        {
            base.SetVerticesDirty();
            // Each handler is called separately, so one that throws is logged and the rest still
            // run.
            if (onSetDirty != null)
            {
                System.Delegate[] @delegates = onSetDirty.GetInvocationList();
                foreach (System.Delegate d in @delegates)
                {
                    // Handlers whose target is null, such as static methods, are skipped.
                    if (d != null && d.Target != null && d.Method != null)
                    {
                        try
                        {
                            // Invoked by reflection with no arguments, to match the parameterless
                            // UnityAction.
                            d.Method.Invoke(d.Target, s_InvocationParameters);
                        }
                        catch (System.Exception exception)
                        {
                            Debug.LogException(exception);
                        }
                    }
                }
            }
        }

        /// <summary>
        ///   Called by the Graphics system when a Mesh is required.
        /// </summary>
        /// <param name="vh"/>
        /// <remarks>
        ///   Clears the mesh, then writes the markup lines to it with <see cref="AddLines"/>.
        /// </remarks>
        protected override void OnPopulateMesh(VertexHelper vh)
        {
            // Cleared first so that each rebuild replaces the whole mesh instead of adding to it.
            vh.Clear();

            Rect rect = rectTransform.rect;
            AddLines(rect, vh);
        }

        /// <inheritdoc/>
        protected override void Awake()
        {
            base.Awake();

            // Hooks up the dirty callbacks once, when the component awakes.
            RegisterOnSetDirtyCallbacks();
        }

        /// <inheritdoc/>
        protected virtual void Update()
        {
            // The texture is swapped at most once per dirty flag, and only from Update.
            if (!m_TextureIsDirty)
            {
                return;
            }

            // Throws if the material has no texture properties.
            _ = material.GetTexturePropertyNameIDs()[0];
            Texture2D lineTexture = m_LinePattern.dotted ? Valvalix.Unity.UI.LinePattern.GetTexture(m_LinePattern) : s_WhiteTexture;
            texture = lineTexture;

            m_TextureIsDirty = false;
        }

        /// <summary>
        ///   Evaluate the UV parameters of texture along a line of a given length, defined by <see cref="m_LinePattern"/>.
        /// </summary>
        /// <param name="length">The line length, in pixels.</param>
        /// <returns>
        ///   <para><c>UV.x</c> - the end of the texture that will be sampled, by length;</para>
        ///   <para><c>UV.y</c> - the start of the texture that will be sampled, by length;</para>
        /// </returns>
        /// <remarks>
        ///   <para>
        ///     This method assumes that the texture is laid-out along the X axis, with texture offset starting exactly at
        ///     the start of the texture file, and that a texel occupies 1 pixel on screen.
        ///   </para>
        ///   <para>The UV returned will verify, in the general case: 0 &lt;= UV.y &lt; UV.x &lt;= 1.</para>
        /// </remarks>
        protected (float uv, float uv2) GetLineUV(float length)
        {
            // Without a texture, the full 0..1 U range is used: one repeat from 0.
            if (texture == null)
            {
                return (1f, 0f);
            }

            // The first value is how many times the texture repeats along the line, and the second
            // is the starting U. For example, a length of 64 on a 16-wide texture at scale 2 gives
            // 2 repeats.
            return (length / texture.width / m_LinePattern.scale, m_LinePattern.offset / texture.width);
        }

        /// <summary>
        ///   Writes a line to the mesh.
        /// </summary>
        /// <remarks>
        ///   <para>
        ///     The texture will be horizontal if added <c>axis=0</c>, or vertical if added <c>axis=1</c>,
        ///     but the mesh will be rotated accordingly so while in mesh space the texture will be horizontal.
        ///   </para>
        /// </remarks>
        /// <param name="vh">The mesh.</param>
        /// <param name="position">Line starting position, within the boundaries of <see cref="RawImage.uvRect"/>.</param>
        /// <param name="length">The line's length in pixels</param>
        /// <param name="axis">The axis along which the line runs. 0 for horizontal, 1 for vertical.</param>
        /// <param name="i">The index of the first written vertex.</param>
        protected void AddLine(VertexHelper vh, Vector2 position, float length, int axis, int i)
        {
            (float uRepeat, float u) = GetLineUV(length);

            // The line's length lies on `axis`, and its width lies across it.
            Vector2 span = default;
            span[axis] = length;
            span[1 - axis] = m_LineWidth;

            Vector2 v0 = default;
            Vector2 v1 = default;
            Vector2 v2 = default;
            Vector2 v3 = default;
            // V goes from 0 to 1 across the width, and U goes from u to u plus uRepeat along the
            // length.
            v1.y = 1f;
            v2.y = 1f;
            v2.x = uRepeat;
            v3.x = uRepeat;
            v0.x += u;
            v1.x += u;
            v2.x += u;
            v3.x += u;

            Vector2 v0Pos = position;
            Vector2 v1Pos = position;
            Vector2 v2Pos = position;
            Vector2 v3Pos = position;

            v2Pos[axis] += span[axis];
            v3Pos[axis] += span[axis];
            v1Pos[1 - axis] += span[1 - axis];
            v2Pos[1 - axis] += span[1 - axis];

            // The vertices are added in order: start corner, start plus width, far corner, far
            // end. The triangles below depend on this order.
            vh.AddVert(v0Pos, color, v0);
            vh.AddVert(v1Pos, color, v1);
            vh.AddVert(v2Pos, color, v2);
            vh.AddVert(v3Pos, color, v3);

            // Indices are offsets from i, which must equal the number of vertices already in the
            // mesh, or the triangles link to the wrong vertices.
            vh.AddTriangle(i, i + 2, i + 1);
            vh.AddTriangle(i, i + 3, i + 2);
        }

        /// <summary>
        /// A shared empty argument array for the reflection invoke.
        /// </summary>
        private static object[] s_InvocationParameters = new object[0];
    }
}
