/*
 * Draws each point as a filled square of side size, centered on the point and colored along
 * m_Gradient from the first point to the last. FillBuffers adds four vertices and six triangle
 * indices per point to the mesh buffers.
 */
using UnityEngine;

namespace Valvalix.Unity.Graphing.UI
{
    [DisallowMultipleComponent]
    [AddComponentMenu("UI/Graphing/Scatter Plot")]
    [RequireComponent(typeof(CanvasRenderer))]
    public class ScatterPlot : Plot
    {
        [SerializeField]
        float m_Size = 5.0f; public float size {
            get { return m_Size; }
            // SetPlotDirty runs only when SetStruct reports that the stored value actually
            // changed.
            set { if (SetPropertyUtility.SetStruct(ref m_Size, value)) { SetPlotDirty(); } }
        }

        /// <summary>
        /// Appends to all six vertex buffers together, with the same uv in three channels, so they
        /// stay the same length. Returns the new vertex's index.
        /// </summary>
        private int AddVertex(Vector2 position, Color color, Vector2 uv)
        {
            m_VertexBuffer.Add(position);
            m_NormalBuffer.Add(Vector3.back);
            m_UV0Buffer.Add(uv);
            m_UV1Buffer.Add(uv);
            m_UV2Buffer.Add(uv);
            m_ColorBuffer.Add(color);

            return m_VertexBuffer.Count - 1;
        }

        private void AddTriangle(int i0, int i1, int i2)
        {
            m_TriangleBuffer.Add(i0);
            m_TriangleBuffer.Add(i1);
            m_TriangleBuffer.Add(i2);
        }

        protected override void FillBuffers()
        {
            var count = m_Points.Count;
            // With a single point this is zero, and that point takes the gradient's start.
            var step = (float)(count - 1);
            var offset = m_Size / 2f;

            for (var i = 0; i < count; ++i)
            {
                var point = m_Points[i];                
                // With 5 points, i = 2 samples the gradient at 2/4 = 0.5.
                var color = m_Gradient.Evaluate(step > 0 ? i / step : 0f);


                var uv00 = new Vector2(0f, 0f);
                var uv01 = new Vector2(0f, 1f);
                var uv11 = new Vector2(1f, 1f);
                var uv10 = new Vector2(1f, 0f);

                // Point (10, 10) with size 5 gives corners from (7.5, 7.5) to (12.5, 12.5).
                var p00 = point; p00.x -= offset; p00.y -= offset;
                var p01 = point; p01.x -= offset; p01.y += offset;
                var p11 = point; p11.x += offset; p11.y += offset;
                var p10 = point; p10.x += offset; p10.y -= offset;

                var i00 = AddVertex(p00, color, uv00);
                var i01 = AddVertex(p01, color, uv01);
                var i11 = AddVertex(p11, color, uv11);
                var i10 = AddVertex(p10, color, uv10);

                // Both triangles split the square along the p00–p11 diagonal and wind
                // counterclockwise with y up, so they face the same side.
                AddTriangle(i00, i11, i01);
                AddTriangle(i00, i10, i11);
            }
        }
    }
}
