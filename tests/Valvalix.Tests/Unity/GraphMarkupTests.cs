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
            Assert.Equal(6, texture.width);
            Assert.Equal((Color.white, Color.clear), (texture.GetPixel(2, 0), texture.GetPixel(3, 0)));
        }
    }
}
