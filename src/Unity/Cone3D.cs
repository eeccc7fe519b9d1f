/*
 * Gives every object with this component one shared cone mesh pointing along +Z, the same 32-sided
 * cone with a flat base that forms the head in Arrow3D, from z = 0.8 to the tip at z = 1.
 * BuildArrowMesh fills the static mesh on the first Awake; later instances only assign it. Local
 * helpers append vertices, white vertex colours and triangle indices to one Builder.
 */
using System.Collections.Generic;

using UnityEngine;

namespace Valvalix.Unity
{
    [RequireComponent(typeof(MeshFilter))]
    public class Cone3D : MonoBehaviour
    {
        private static Mesh s_ConeMesh;

        private struct Builder
        {
            public List<Vector3> vertices;
            public List<Color> colors;
            public List<int> triangles;
        }

        private static void BuildArrowMesh()
        {
            s_ConeMesh = new Mesh();
            // DontSave stops Unity from writing the generated mesh into saved scenes or assets.
            s_ConeMesh.hideFlags = HideFlags.DontSave;
            s_ConeMesh.name = "Cone";

            Builder builder;

            builder.vertices = new();
            builder.colors = new();
            builder.triangles = new();

            var recordCount = 32;
            var coneHeight = 0.2f;
            var coneRadius = 0.0809f;

            var coneStart = Vector3.forward + Vector3.back * coneHeight;
            var coneEnd = coneStart + Vector3.forward * coneHeight;

            var ringCount = 5;

            // The base ring and centre vertex form the flat cap; they are separate from the side's
            // first ring so computed normals at the rim stay split between the flat and sloped
            // faces.
            var bottomRing = AddRing(coneStart, coneRadius, recordCount, 0, 1, ref builder);
            var bottomIndex = AddVertex(coneStart, ref builder);

            AddDisc(bottomRing.offset, recordCount, bottomIndex, ref builder);

            var offset = builder.vertices.Count;

            // Five rings at delta 0, 0.25, 0.5, 0.75, 1 give radii 0.0809, about 0.061, 0.040,
            // 0.020 and 0, so the tip is a ring of 32 coincident vertices.
            for (int i = 0; i < ringCount; i++)
            {
                var delta = (float)i / (ringCount - 1);

                var position = Vector3.Lerp(coneStart, coneEnd, delta);
                var radius = coneRadius * (1f - delta);

                AddRing(position, radius, recordCount, 0, 1, ref builder);
            }

            for (int i = 0; i < ringCount - 1; i++)
            {
                // Ring i begins at offset + 32 * i because rings were appended in order; four
                // tubes join the five rings.
                var ring1Offset = offset + recordCount * i;
                var ring2Offset = offset + recordCount * (i + 1);

                AddTube(ring1Offset, ring2Offset, recordCount, ref builder);
            }

            s_ConeMesh.SetVertices(builder.vertices);
            s_ConeMesh.SetColors(builder.colors);
            s_ConeMesh.SetTriangles(builder.triangles, 0);

            s_ConeMesh.RecalculateNormals();
            s_ConeMesh.RecalculateTangents();
            s_ConeMesh.RecalculateBounds();
            s_ConeMesh.MarkModified();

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

            // Component indices x and y choose the ring plane; 0 and 1 give XY. For n = 32, vertex
            // 8 sits a quarter turn round.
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

            // Joins two rings of equal count with two triangles per column; (i + 1) % count wraps
            // the last column to the first.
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

            // Triangles run centre, next, current, so with Unity's clockwise winding the cap faces
            // -Z.
            static void AddDisc(int offset, int count, int centerIndex, ref Builder builder)
            {
                for (int i = 0; i < count; i++)
                {
                    var i_n = (i + 1) % count;

                    AddTriangle(centerIndex, offset + i_n, offset + i, 0, ref builder);
                }
            }
        }

        /// <summary>
        /// Builds the mesh once and gives it to every cone, as Arrow3D does.
        /// </summary>
        private void Awake()
        {
            if (s_ConeMesh == null) BuildArrowMesh();
            GetComponent<MeshFilter>().sharedMesh = s_ConeMesh;
        }
    }
}
