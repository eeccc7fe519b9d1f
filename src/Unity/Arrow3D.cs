/*
 * Gives every object with this component the same arrow mesh, built in code and pointing along +Z:
 * a thin five-sided shaft from the origin to z = 0.8, then a 32-sided cone from there to its tip
 * at z = 1. The first instance to wake builds the mesh into a static field, and every instance
 * assigns it as its shared mesh. The local helpers append to one Builder, and each ring reports
 * the vertex count at which it began so later triangles can index into it.
 */
using System.Collections.Generic;

using UnityEngine;

namespace Valvalix.Unity
{
    [RequireComponent(typeof(MeshFilter))]
    public class Arrow3D : MonoBehaviour
    {
        private static Mesh s_ArrowMesh;

        /// <summary>
        /// Parallel lists for the mesh; AddVertex is the only writer of vertices and colors, so
        /// both stay the same length.
        /// </summary>
        private struct Builder
        {
            public List<Vector3> vertices;
            public List<Color> colors;
            public List<int> triangles;
        }

        private static void BuildArrowMesh()
        {
            s_ArrowMesh = new Mesh();
            s_ArrowMesh.hideFlags = HideFlags.DontSave;
            s_ArrowMesh.name = "Arrow";

            Builder builder;

            builder.vertices = new();
            builder.colors = new();
            builder.triangles = new();

            var recordCount = 32;
            var coneHeight = 0.2f;
            var coneRadius = 0.0809f;

            // coneStart is z = 1 - 0.2 = 0.8 and coneEnd is z = 1.0.
            var coneStart = Vector3.forward + Vector3.back * coneHeight;
            var coneEnd = coneStart + Vector3.forward * coneHeight;

            var ringCount = 5;

            // The base cap has its own ring, not the cone's first ring, so RecalculateNormals
            // keeps the flat cap and the sloped side apart at the rim.
            var bottomRing = AddRing(coneStart, coneRadius, recordCount, 0, 1, ref builder);
            var bottomIndex = AddVertex(coneStart, ref builder);

            AddDisc(bottomRing.offset, recordCount, bottomIndex, ref builder);

            var offset = builder.vertices.Count;

            // delta runs 0, 0.25, 0.5, 0.75, 1, so radii shrink from 0.0809 to 0 and the last ring
            // is 32 copies of the tip.
            for (int i = 0; i < ringCount; i++)
            {
                var delta = (float)i / (ringCount - 1);

                var position = Vector3.Lerp(coneStart, coneEnd, delta);
                var radius = coneRadius * (1f - delta);

                AddRing(position, radius, recordCount, 0, 1, ref builder);
            }

            // Rings were added back to back, so ring i starts at offset + 32 * i.
            for (int i = 0; i < ringCount - 1; i++)
            {
                var ring1Offset = offset + recordCount * i;
                var ring2Offset = offset + recordCount * (i + 1);

                AddTube(ring1Offset, ring2Offset, recordCount, ref builder);
            }

            int shaftRecords = 5;
            float shaftRadius = 0.01f;

            Vector3 shaftStart = Vector3.zero;
            Vector3 shaftEnd = coneStart;

            var startRing = AddRing(shaftEnd, shaftRadius, shaftRecords, 0, 1, ref builder);
            var endRing = AddRing(shaftStart, shaftRadius, shaftRecords, 0, 1, ref builder);

            AddTube(endRing.offset, startRing.offset, shaftRecords, ref builder);

            // The shaft's back end at z = 0 gets a separate ring and centre vertex for its cap, so
            // its normals stay apart from the shaft's sides.
            var startShaftRing = AddRing(shaftStart, shaftRadius, shaftRecords, 0, 1, ref builder);
            var startShaftIndex = AddVertex(shaftStart, ref builder);

            AddDisc(startShaftRing.offset, shaftRecords, startShaftIndex, ref builder);

            s_ArrowMesh.SetVertices(builder.vertices);
            s_ArrowMesh.SetColors(builder.colors);
            s_ArrowMesh.SetTriangles(builder.triangles, 0);

            s_ArrowMesh.RecalculateNormals();
            s_ArrowMesh.RecalculateTangents();
            s_ArrowMesh.RecalculateBounds();
            s_ArrowMesh.MarkModified();

            static int AddVertex(Vector3 position, ref Builder builder)
            {
                var index = builder.vertices.Count;

                builder.vertices.Add(position);
                builder.colors.Add(Color.white);

                return index;
            }

            static void AddTriangle(int i, int j, int k, int offset, ref Builder builder)
            {
                builder.triangles.Add(i + offset);
                builder.triangles.Add(j + offset);
                builder.triangles.Add(k + offset);
            }

            // x and y are Vector3 component indices; 0 and 1 put the ring in the XY plane around
            // Z, with vertex i at angle 2πi/n.
            static (int offset, int count) AddRing(Vector3 position, float radius, int n, int x, int y, ref Builder builder)
            {
                var offset = builder.vertices.Count;

                for (int i = 0; i < n; i++)
                {
                    var delta = i * Mathf.PI * 2 / n;

                    var sin = Mathf.Sin(delta);
                    var cos = Mathf.Cos(delta);

                    var vertex = position;

                    vertex[x] += cos * radius;
                    vertex[y] += sin * radius;

                    AddVertex(vertex, ref builder);
                }

                return (offset, n);
            }

            // Both rings need count vertices; each quad is split into two triangles, and the
            // modulo closes the loop back to column 0.
            static void AddTube(int ring1Offset, int ring2Offset, int count, ref Builder builder)
            {
                for (int i = 0; i < count; i++)
                {
                    var i_n = (i + 1) % count;

                    var i1 = ring1Offset + i;
                    var i1_n = ring1Offset + i_n;

                    var i2 = ring2Offset + i;
                    var i2_n = ring2Offset + i_n;

                    AddTriangle(i1, i2_n, i2, 0, ref builder);
                    AddTriangle(i1, i1_n, i2_n, 0, ref builder);
                }
            }

            // The fan order centre, next, current makes caps face -Z under Unity's clockwise front
            // faces.
            static void AddDisc(int offset, int count, int centerIndex, ref Builder builder)
            {
                for (int i = 0; i < count; i++)
                {
                    var i_n = (i + 1) % count;

                    AddTriangle(centerIndex, offset + i_n, offset + i, 0, ref builder);
                }
            }
        }

        [SerializeField, HideInInspector]
        private MeshFilter m_MeshFilter;

        private void Awake()
        {
            m_MeshFilter = GetComponent<MeshFilter>();

            // generate the mesh once and assign it to all instances
            if (s_ArrowMesh == null) BuildArrowMesh();

            m_MeshFilter.sharedMesh = s_ArrowMesh;
        }
    }
}
