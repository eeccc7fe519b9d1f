/*
 * Checks the mesh that LinePlot builds for a polyline two units wide: square end caps, bevel and
 * miter joins on a left turn, welding of a nearly straight corner, and how pan and zoom move the
 * vertices. Each test builds the plot through Draw, which runs a frame and returns the canvas
 * renderer's mesh. A property changed afterwards needs another Frames call before the mesh is read
 * again.
 */
using UnityEngine;
using Valvalix.Unity.Graphing.UI;
using Xunit;

namespace Valvalix.Tests.Unity
{
    public class LinePlotTests : SceneTest
    {
        /// <summary>A line two units wide through the points, drawn on a canvas.</summary>
        static (LinePlot plot, Mesh mesh) Draw(LinePlot.JoinStyle join, params Vector2[] points)
        {
            var canvas = CreateRect("Canvas", null, 400, 300);
            canvas.gameObject.AddComponent<Canvas>();
            var plot = CreateRect("Plot", canvas, 400, 300).gameObject.AddComponent<LinePlot>();
            plot.width = 2;
            plot.joinStyle = join;
            plot.CopyPointsFromList(points);
            Frames();
            return (plot, plot.canvasRenderer.GetMesh());
        }

        /// <summary>
        /// The line runs right along x to (10, 0), then up: a left turn, so the outer corner lies
        /// below and right of (10, 0).
        /// </summary>
        static readonly Vector2[] s_LeftTurn = { new Vector2(0, 0), new Vector2(10, 0), new Vector2(10, 10) };

        [Fact]
        public void LineHasSquareCapsAndABevelOutsideItsTurnAndIsPannedAndZoomed()
        {
            var (plot, mesh) = Draw(LinePlot.JoinStyle.Bevel, s_LeftTurn);

            var vertices = mesh.vertices;
            Assert.Equal(16, vertices.Length);
            // Square caps reach one half width past the ends.
            Assert.Equal((new Vector3(-1, 1), new Vector3(-1, -1)), (vertices[12], vertices[13]));
            // The end segment runs up, so its cap sits at y 11, with x one half width either side
            // of 10.
            Assert.Equal((new Vector3(9, 11), new Vector3(11, 11)), (vertices[14], vertices[15]));
            // The bevel closes the outer corner between the two segments' edges.
            Assert.Equal(new[] { 9, 7, 2 }, mesh.triangles[21..24]);
            Assert.Equal((new Vector3(11, 0), new Vector3(10, -1)), (vertices[9], vertices[7]));

            plot.pan = new Vector2(1, 0);
            plot.zoom = 2;
            Frames();
            // Pan is added before zoom: (-1 + 1) × 2 = 0 and 1 × 2 = 2.
            Assert.Equal(new Vector3(0, 2), plot.canvasRenderer.GetMesh().vertices[12]);
        }

        [Fact]
        public void MiterReachesTheTipUnlessItsLimitCutsItShort()
        {
            var (plot, mesh) = Draw(LinePlot.JoinStyle.Miter, s_LeftTurn);
            // The miter tip sits where both outer edges, one half width out, meet at (11, -1), and
            // it adds one vertex to the bevel's 16.
            Assert.Equal(new Vector3(11, -1), mesh.vertices[3]);
            Assert.Equal(17, mesh.vertices.Length);

            // A limit factor of 0.5 cuts the tip short, so two vertices replace the one and the
            // count becomes 18.
            plot.joinMiterLimitFactor = 0.5f;
            Frames();
            var vertices = plot.canvasRenderer.GetMesh().vertices;
            Assert.Equal(18, vertices.Length);
            Assert.Equal((new Vector3(10.5f, -1), new Vector3(11, -0.5f)), (vertices[3], vertices[4]));
        }

        [Fact]
        public void NearlyStraightCornerIsWeldedSoBothSegmentsShareItsEdge()
        {
            // The turn at (10, 0) is slight, so the corner is welded: both segments' quads use
            // vertices 6 and 7 instead of meeting through a join.
            var (_, mesh) = Draw(LinePlot.JoinStyle.Bevel, new Vector2(0, 0), new Vector2(10, 0), new Vector2(20, 1));

            Assert.Equal(new[] { 2, 6, 7, 7, 3, 2, 6, 8, 9, 9, 7, 6 }, mesh.triangles[..12]);
            Assert.Equal(mesh.vertices[4], mesh.vertices[6]);
        }
    }
}
