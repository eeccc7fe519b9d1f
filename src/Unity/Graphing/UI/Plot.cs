/*
 * Draws a list of 2D points as a UI mesh inside a RawImage. A subclass's FillBuffers turns the
 * points into vertices, colors, UVs, normals and triangles, and these are cached in the buffer
 * lists. OnPopulateMesh rebuilds the cache only while m_IsPlotDirty is set, then copies it into
 * the VertexHelper with pan and zoom applied. Point-changing calls mark the plot dirty, but pan
 * and zoom only re-copy the cache. Points come from the serialized m_Points, or from an external
 * list held by reference until the next write.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Valvalix.Unity.Graphing.UI
{
    /// <summary>
    /// Abstract base; each subclass supplies only FillBuffers, and everything else here handles
    /// point storage, caching and the final transform.
    /// </summary>
    public abstract class Plot : RawImage
    {
        public const int DEFAULT_VERTEX_BUFFER_CAPACITY = 128;
        /// <summary>
        /// Three indices per triangle, so the triangle buffer starts with room for one triangle per
        /// default vertex.
        /// </summary>
        public const int DEFAULT_TRIANGLE_BUFFER_CAPACITY = DEFAULT_VERTEX_BUFFER_CAPACITY * 3;

        [SerializeField]
        private Vector2 m_Pan = default;
        [SerializeField]
        private float m_Zoom = 1;
        [SerializeField]
        protected Gradient m_Gradient = new Gradient
        {
            alphaKeys = new GradientAlphaKey[]
            {
                new GradientAlphaKey(1, 0),
                new GradientAlphaKey(1, 1)
            },
            colorKeys = new GradientColorKey[]
            {
                new GradientColorKey(Color.white, 0),
                new GradientColorKey(Color.white, 1)
            }
        };
        [SerializeField]
        protected List<Vector2> m_Points = default;

        /// <summary>
        /// Starts true so the first OnPopulateMesh fills the buffers.
        /// </summary>
        protected bool m_IsPlotDirty = true;
        /// <summary>
        /// When not default, this caller-owned list stands in for m_Points without being copied;
        /// GetPoint reads from it and any single-point write copies it into m_Points first.
        /// </summary>
        protected IList<Vector2> m_PointsReadOnly = default;

        protected List<Vector3> m_VertexBuffer = new List<Vector3>(DEFAULT_VERTEX_BUFFER_CAPACITY);
        protected List<Vector3> m_NormalBuffer = new List<Vector3>(DEFAULT_VERTEX_BUFFER_CAPACITY);
        protected List<Vector4> m_TangentBuffer = new List<Vector4>(DEFAULT_VERTEX_BUFFER_CAPACITY);
        protected List<Color> m_ColorBuffer = new List<Color>(DEFAULT_VERTEX_BUFFER_CAPACITY);
        protected List<Vector2> m_UV0Buffer = new List<Vector2>(DEFAULT_VERTEX_BUFFER_CAPACITY);
        protected List<Vector2> m_UV1Buffer = new List<Vector2>(DEFAULT_VERTEX_BUFFER_CAPACITY);
        protected List<Vector2> m_UV2Buffer = new List<Vector2>(DEFAULT_VERTEX_BUFFER_CAPACITY);

        protected List<int> m_TriangleBuffer = new List<int>(DEFAULT_TRIANGLE_BUFFER_CAPACITY);

        public Vector2 pan
        {
            get => m_Pan;
            // Only SetVerticesDirty is called because pan is applied in CopyBuffers, so the cached
            // buffers stay valid and FillBuffers does not rerun.
            set
            {
                if (value != m_Pan)
                {
                    m_Pan = value;
                    SetVerticesDirty();
                }
            }
        }

        public float zoom
        {
            get => m_Zoom;
            // Like pan, zoom is applied while copying, so a change needs a mesh refresh but no
            // buffer rebuild.
            set
            {
                if (value != m_Zoom)
                {
                    m_Zoom = value;
                    SetVerticesDirty();
                }
            }
        }

        public Gradient gradient
        {
            get => m_Gradient;
            set
            {
                if (m_Gradient != value)
                {
                    m_Gradient = value;
                    SetPlotDirty();
                }
            }
        }

        public Color startColor
        {
            get => GetColorAlphaKeys(0, 0);
            set => SetColorAlphaKeys(0, 0, value);
        }

        public Color endColor
        {
            // Reads the last color key and the last alpha key, which may sit at different indices;
            // with the default two-key gradient both are index 1.
            get => GetColorAlphaKeys(m_Gradient.colorKeys.Length - 1, m_Gradient.alphaKeys.Length - 1);
            set => SetColorAlphaKeys(m_Gradient.colorKeys.Length - 1, m_Gradient.alphaKeys.Length - 1, value);
        }

        public void SetPlotDirty()
        {
            // Besides forcing FillBuffers on the next mesh pass, the material is also marked
            // dirty.
            m_IsPlotDirty = true;
            SetVerticesDirty();
            SetMaterialDirty();
        }

        private void CopyPointsFromReadOnly()
        {
            // The reference is cleared after copying so later writes go only to the owned
            // m_Points.
            CopyPointsFromList(m_PointsReadOnly);
            m_PointsReadOnly = default;
        }

        private void SetColorKey(int i, Color color)
        {
            if (color != m_Gradient.colorKeys[i].color)
            {
                var alphaKeys = m_Gradient.alphaKeys;
                var colorKeys = m_Gradient.colorKeys;
                // The key's alpha is dropped here because opacity lives in the separate alpha
                // keys; the key keeps its time position.
                colorKeys[i] = new GradientColorKey(new Color(color.r, color.g, color.b), colorKeys[i].time);
                // The edited arrays are written back through SetKeys, which is what applies the
                // change to the gradient.
                m_Gradient.SetKeys(colorKeys, alphaKeys);
                SetPlotDirty();
            }
        }

        private void SetAlphaKey(int i, float alpha)
        {
            if (alpha != m_Gradient.alphaKeys[i].alpha)
            {
                var alphaKeys = m_Gradient.alphaKeys;
                var colorKeys = m_Gradient.colorKeys;
                alphaKeys[i] = new GradientAlphaKey(alpha, alphaKeys[i].time);
                m_Gradient.SetKeys(colorKeys, alphaKeys);
                SetPlotDirty();
            }
        }

        private void SetColorAlphaKeys(int colorKeyIndex, int alphaKeyIndex, Color color)
        {
            SetColorKey(colorKeyIndex, color);
            // Called after the color key so one Color value updates both key sets; each half marks
            // the plot dirty only if its own value changed.
            SetAlphaKey(alphaKeyIndex, color.a);
        }

        private Color GetColorAlphaKeys(int colorKeyIndex, int alphaKeyIndex)
        {
            var color = m_Gradient.colorKeys[colorKeyIndex].color;
            var alpha = m_Gradient.alphaKeys[alphaKeyIndex].alpha;

            return new Color(color.r, color.g, color.b, alpha);
        }

        public void SetPointCount(int count) => SetPointCount(count, true);

        /// <summary>
        /// Trims from the end or pads with default (zero) points until the list holds exactly count
        /// entries, and a count of 0 empties it.
        /// </summary>
        public void SetPointCount(int count, bool setDirty)
        {
            while (m_Points.Count > count)
            {
                m_Points.RemoveAt(m_Points.Count - 1);
            }

            while (m_Points.Count < count)
            {
                m_Points.Add(default);
            }

            if (setDirty)
            {
                SetPlotDirty();
            }
        }

        public void CopyPointsFromList(IList<Vector2> points) => CopyPointsFromList(points, true);

        public void CopyPointsFromList(IList<Vector2> points, bool setDirty)
        {
            // Dropping the read-only reference first makes the copied list the one that GetPoint
            // and FillBuffers see.
            m_PointsReadOnly = default;

            m_Points.Clear();
            m_Points.Allocate(points.Count);
            m_Points.AddRange(points);

            if (setDirty)
            {
                SetPlotDirty();
            }
        }

        public void CopyPointsFromEnumerator(IEnumerable<Vector2> points) => CopyPointsFromEnumerator(points, true);
        public void CopyPointsFromEnumerator(IEnumerable<Vector2> points, int preallocate) => CopyPointsFromEnumerator(points, preallocate, true);
        public void CopyPointsFromEnumerator(IEnumerable<Vector2> points, bool setDirty) => CopyPointsFromEnumerator(points, -1, setDirty);
        public void CopyPointsFromEnumerator(IEnumerable<Vector2> points, int preallocate, bool setDirty)
        {
            m_PointsReadOnly = default;

            m_Points.Clear();

            // A negative preallocate, the value the shorter overloads pass, skips the capacity
            // step because the enumerable's length is unknown.
            if (preallocate > -1)
            {
                m_Points.Allocate(preallocate);
            }

            m_Points.AddRange(points);

            if (setDirty)
            {
                SetPlotDirty();
            }
        }

        public void SetPointsReadOnly(IList<Vector2> points) => SetPointsReadOnly(points, true);

        public void SetPointsReadOnly(IList<Vector2> points, bool setDirty)
        {
            // The list is held by reference, so later changes the caller makes to it only show
            // after another SetPlotDirty.
            m_PointsReadOnly = points;

            if (setDirty)
            {
                SetPlotDirty();
            }
        }

        public void ClearPoints() => ClearPoints(true);

        public void ClearPoints(bool setDirty)
        {
            m_PointsReadOnly = default;
            m_Points.Clear();

            if (setDirty)
            {
                SetPlotDirty();
            }
        }

        public void SetPoint(int index, Vector2 point) => SetPoint(index, point, true);

        public void SetPoint(int index, Vector2 point, bool setDirty)
        {
            if (m_PointsReadOnly != default)
            {
                CopyPointsFromReadOnly();
            }

            // Writing past the end pads with default points, so SetPoint(5, p) on a 3-point list
            // adds two zero points before storing p at index 5.
            while (index >= m_Points.Count)
            {
                m_Points.Add(default);
            }

            m_Points[index] = point;

            if (setDirty)
            {
                SetPlotDirty();
            }
        }

        public void AddPoint(Vector2 point, bool setDirty = true)
        {
            if (m_PointsReadOnly != default)
            {
                CopyPointsFromReadOnly();
            }

            m_Points.Add(point);

            if (setDirty)
            {
                SetPlotDirty();
            }
        }

        /// <summary>
        /// Points are read from the external list when one is set, otherwise from m_Points.
        /// </summary>
        public Vector2 GetPoint(int index) => m_PointsReadOnly != default ? m_PointsReadOnly[index] : m_Points[index];

        public void Allocate(int capacity) => m_Points.Allocate(capacity);

        /// <summary>
        /// Counts are reset but capacity is kept, so buffers are reused between rebuilds.
        /// </summary>
        protected virtual void ClearBuffers()
        {
            m_VertexBuffer.Clear();
            m_NormalBuffer.Clear();
            m_TangentBuffer.Clear();
            m_ColorBuffer.Clear();
            m_UV0Buffer.Clear();
            m_UV1Buffer.Clear();
            m_UV2Buffer.Clear();
            m_TriangleBuffer.Clear();
        }

        protected virtual void AllocateBuffers(int points)
        {
            m_VertexBuffer.Allocate(points);
            m_NormalBuffer.Allocate(points);
            m_TangentBuffer.Allocate(points);
            m_ColorBuffer.Allocate(points);
            m_UV0Buffer.Allocate(points);
            m_UV1Buffer.Allocate(points);
            m_UV2Buffer.Allocate(points);
        }

        /// <summary>
        /// Each cached vertex becomes one mesh vertex. For example, with pan (2,1), zoom 3 and a
        /// vertex at (1,1,0), the output is ((1,1,0)+(2,1,0))*3 = (9,6,0), so pan works in unzoomed
        /// units. Tangents are written as default and UV2 is not passed.
        /// </summary>
        protected virtual void CopyBuffers(VertexHelper vh)
        {
            if (m_VertexBuffer.Count > 0)
            {
                var pan = (Vector3)m_Pan;

                for (var i = 0; i < m_VertexBuffer.Count; i++)
                {
                    vh.AddVert(
                        position: (m_VertexBuffer[i] + pan) * m_Zoom,
                        color: m_ColorBuffer[i] * color,
                        uv0: m_UV0Buffer[i],
                        uv1: m_UV1Buffer[i],
                        normal: m_NormalBuffer[i],
                        tangent: default
                    );
                }

                // Each iteration consumes three indices, one triangle, so FillBuffers must add
                // indices in groups of three that refer to vertices it added.
                for (var i = 0; i < m_TriangleBuffer.Count; /* no incrementor */)
                {
                    vh.AddTriangle(m_TriangleBuffer[i++], m_TriangleBuffer[i++], m_TriangleBuffer[i++]);
                }
            }
        }

        protected override void OnPopulateMesh(VertexHelper vh)
        {
            if (m_IsPlotDirty)
            {
                ClearBuffers();
                AllocateBuffers(m_Points.Count);

                // An exception in a subclass is logged instead of escaping the UI rebuild.
                // Whatever FillBuffers added before the throw stays in the buffers.
                try
                {
                    FillBuffers();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }

                // The flag is cleared even after a failure, so the failed fill is not retried
                // until something calls SetPlotDirty again.
                m_IsPlotDirty = false;
            }

            // The mesh is rebuilt from the cache on every pass, including passes caused only by a
            // pan, zoom or color change.
            vh.Clear();
            CopyBuffers(vh);
        }

        /// <summary>
        /// Should add vertices to the vertex, normal, tangent, color, and UV buffers. Should add triangles to the
        /// triangle buffer. Vertex positions are taken from the vertex buffer and transformed by pan and zoom.
        /// Normals are taken as-is from their buffer; tangents are not used. Colors are multiplied by the global
        /// color. The first two UV sets are taken as-is from their respective buffers.
        /// </summary>
        protected abstract void FillBuffers();
    }
}
