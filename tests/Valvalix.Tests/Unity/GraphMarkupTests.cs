/*
 * Checks three graph markups on a canvas. A grid with a dotted pattern builds a matching dash
 * texture. A Graph instantiates its grid and crosshairs from templates into their containers and
 * lists them. A scatter plot draws one square per point.
 */
using UnityEngine;
using UnityEngine.StandIn;
using Valvalix.Unity.Graphing.UI;
using Valvalix.Unity.UI;
using Xunit;

namespace Valvalix.Tests.Unity
{
    public class GraphMarkupTests : SceneTest
    {
        [Fact]
        public void DottedPatternDrawsTheMarkupWithItsDashTexture()
        {
            var canvas = CreateRect("Canvas", null, 400, 300);
            canvas.gameObject.AddComponent<Canvas>();
            var grid = CreateRect("Grid", canvas, 400, 300).gameObject.AddComponent<GraphGrid>();
            Inspector.Set(grid, "m_LinePattern", LinePattern.Dotted(3));
            grid.SetAllDirty();
            Frames(2);

            var texture = (Texture2D)grid.texture;
            // Dotted(3) gives a texture 6 wide, sampled either side of the switch at 3: pixel 2 is
            // lit and pixel 3 is clear.
            Assert.Equal(6, texture.width);
            Assert.Equal((Color.white, Color.clear), (texture.GetPixel(2, 0), texture.GetPixel(3, 0)));
        }

        [Fact]
        public void GridAndCrosshairsAddedFromTemplatesStretchOverTheGraphAndAreListed()
        {
            var canvas = CreateRect("Canvas", null, 400, 300);
            canvas.gameObject.AddComponent<Canvas>();
            var templates = new GameObject("Templates");
            // An inactive parent keeps the templates from running or drawing themselves.
            templates.SetActive(false);
            var gridTemplate = CreateRect("Grid", templates.transform, 10, 10).gameObject;
            gridTemplate.AddComponent<GraphGrid>();
            var crosshairsTemplate = CreateRect("Crosshairs", templates.transform, 10, 10).gameObject;
            crosshairsTemplate.AddComponent<GraphCrosshairs>();
            var graph = CreateRect("Graph", canvas, 400, 300).gameObject.AddComponent<Graph>();
            Inspector.Set(graph, "m_GridPrefab", gridTemplate);
            Inspector.Set(graph, "m_GridContainer", graph.transform);
            Inspector.Set(graph, "m_CrosshairsPrefab", crosshairsTemplate);
            Inspector.Set(graph, "m_CrosshairsContainer", graph.transform);

            var grid = graph.AddGrid();
            var crosshairs = graph.AddCrosshiars();

            Assert.Equal(new[] { grid }, graph.grids);
            Assert.Equal(new[] { crosshairs }, graph.crosshairs);
            // The copies fill the 400 by 300 graph, though the templates were 10 by 10.
            Assert.Equal(new Vector2(400, 300), grid.rectTransform.rect.size);
            Assert.Equal(new Vector2(400, 300), crosshairs.rectTransform.rect.size);
        }

        [Fact]
        public void ScatterPlotDrawsASquarePerPointEvenForASinglePoint()
        {
            var canvas = CreateRect("Canvas", null, 400, 300);
            canvas.gameObject.AddComponent<Canvas>();
            var plot = CreateRect("Plot", canvas, 400, 300).gameObject.AddComponent<ScatterPlot>();
            plot.size = 4;
            plot.CopyPointsFromList(new[] { new Vector2(10, 20) });
            Frames();

            var mesh = plot.canvasRenderer.GetMesh();
            // Size 4 makes a square 2 either side of (10, 20), with x from 8 to 12 and y from 18
            // to 22, drawn as two triangles from six indices.
            Assert.Equal(new Vector3[] { new Vector3(8, 18), new Vector3(8, 22), new Vector3(12, 22), new Vector3(12, 18) }, mesh.vertices);
            Assert.Equal(6, mesh.triangles.Length);

            // A point is read from a read-only list while it is in use.
            plot.SetPointsReadOnly(new[] { new Vector2(1, 2) });
            Assert.Equal(new Vector2(1, 2), plot.GetPoint(0));
        }
    }
}
