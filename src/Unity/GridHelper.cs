/*
 * Keeps a grid of LineRenderer children under this object, in edit mode as well as in play: 2 *
 * m_Extent + 1 lines running along Z and as many along X, spaced by m_Spacing. Inspector edits set
 * a dirty flag and the next Update calls Rebuild. Rebuild recreates the child objects only when
 * their count is wrong or one is missing, then rewrites every line's points, width, colours and
 * material.
 */
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

namespace Valvalix.Unity
{
    [ExecuteInEditMode]
    public class GridHelper : MonoBehaviour
    {
        [SerializeField]
        public Gradient m_Gradient = new()
        {
            colorKeys = new[] { new GradientColorKey(Color.white, 0.0f), new GradientColorKey(Color.white, 1.0f) },
            alphaKeys = new[] { new GradientAlphaKey(1.0f, 0.0f), new GradientAlphaKey(1.0f, 1.0f) },
        };

        [SerializeField]
        private AnimationCurve m_Falloff = AnimationCurve.Linear(0, 0, 1, 1);

        [SerializeField]
        private Material m_Material;

        [SerializeField]
        private bool m_Billboard = true;

        [SerializeField]
        private float m_Spacing = 1;

        [SerializeField]
        private float m_Width;

        [SerializeField]
        private int m_Extent = 10;

        [SerializeField, Min(1)]
        private int m_Segments = 1;

        [SerializeField]
        private List<GameObject> m_Lines = new();

        [SerializeField]
        private bool m_Dirty = true;

        private void OnValidate()
        {
            m_Dirty = true;
        }

        private void Update()
        {
            if (m_Dirty) Rebuild();
        }

        public void Rebuild()
        {
            m_Dirty = false;

            // The list must hold two sets of 2 * extent + 1 lines; with extent 10 that is 42, and
            // any destroyed entry also forces a rebuild.
            var rebuild = m_Lines.Count != (m_Extent * 2 + 1) * 2 || m_Lines.Where(i => i == null).Any();

            if (rebuild)
            {
                foreach (var line in m_Lines) if (line != null)
                {
                    // Destroy is deferred and allowed only in play mode, so edit mode needs
                    // DestroyImmediate.
                    if (Application.isPlaying) Destroy(line);
                    else DestroyImmediate(line);
                }

                m_Lines.Clear();

                MakeLines("X");
                MakeLines("Z");
            }

            void MakeLines(string name)
            {
                for (int i = 0; i < (m_Extent * 2 + 1); i++)
                {
                    var line = new GameObject(string.Format("{0} {1}", name, i));

                    line.transform.SetParent(this.transform, worldPositionStays: false);
                    line.layer = this.gameObject.layer;

                    line.AddComponent<LineRenderer>();

                    m_Lines.Add(line);
                }
            }

            void BuildLines(Vector3 tangent, Vector3 delta, int offset)
            {
                // Each line gets segments * 2 * extent pieces, so extent 10 and segments 1 give 20
                // pieces and 21 points.
                var count = m_Segments * m_Extent * 2;

                var array = new Vector3[count + 1];

                for (int i = -m_Extent; i <= +m_Extent; i++)
                {
                    // normal is 0 on the centre line and 1 on the outermost, e.g. 0.5 for i = 5 of
                    // extent 10; the falloff curve maps it into the gradient.
                    var normal = Mathf.Abs(i) / (float)m_Extent;

                    var color = m_Gradient.Evaluate(m_Falloff.Evaluate(normal));
                    var fade = m_Gradient.Evaluate(1f);

                    // Line i is offset by i * spacing along delta and runs from +extent to -extent
                    // along tangent.
                    var start = ((delta * i) + tangent * m_Extent) * m_Spacing;
                    var end = ((delta * i) - tangent * m_Extent) * m_Spacing;

                    for (int j = 0; j <= count; j++)
                    {
                        array[j] = Vector3.Lerp(start, end, (float)j / count);
                    }

                    var lineRenderer = m_Lines[i + m_Extent + offset].GetComponent<LineRenderer>();

                    lineRenderer.positionCount = array.Length;
                    lineRenderer.SetPositions(array);

                    lineRenderer.startWidth = m_Width;
                    lineRenderer.endWidth = m_Width;

                    // The middle of each line takes its own colour and both ends take the
                    // gradient's end colour, so lines fade toward the grid border.
                    lineRenderer.colorGradient = new()
                    {
                        alphaKeys = new[] { new GradientAlphaKey(fade.a, 0f), new GradientAlphaKey(color.a, 0.5f), new GradientAlphaKey(fade.a, 1f) },
                        colorKeys = new[] { new GradientColorKey(fade.SetA(1f), 0f), new GradientColorKey(color.SetA(1f), 0.5f), new GradientColorKey(fade.SetA(1f), 1f) },
                    };

                    lineRenderer.material = m_Material;
                    lineRenderer.alignment = m_Billboard ? LineAlignment.View : LineAlignment.TransformZ;
                }
            }

            // The first call fills the lines made by MakeLines("X"), the second the "Z" lines,
            // which start at index 2 * extent + 1.
            BuildLines(Vector3.forward, Vector3.right, 0);
            BuildLines(Vector3.right, Vector3.forward, m_Extent * 2 + 1);
        }
    }
}
