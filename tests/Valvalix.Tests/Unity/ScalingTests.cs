/*
 * Checks that StopScaler picks the canvas scale factor from its stops. Also checks that
 * ResponsiveSize divides a requested size by that factor, so the size stays the same in screen
 * pixels.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Valvalix.Unity.UI;
using Xunit;

namespace Valvalix.Tests.Unity
{
    public class ScalingTests : SceneTest
    {
        [Fact]
        public void StopScalerPicksTheLastStopReachedAndResponsiveSizeKeepsScreenPixels()
        {
            var canvas = CreateRect("Canvas", null, 1920, 1080);
            canvas.gameObject.AddComponent<Canvas>();
            var scalerComponent = canvas.gameObject.AddComponent<CanvasScaler>();
            var scaler = canvas.gameObject.AddComponent<StopScaler>();
            // Halfway between the 1920 width and the 1080 height: 1500.
            Inspector.Set(scaler, "m_Axis", StopScalingAxis.Mix);
            Inspector.Set(scaler, "m_Mix", 0.5f);
            // The mixed size of 1500 passes the 1400 stop but not the 2000 stop, so the scale is
            // 1.5.
            Inspector.Set(scaler, "m_Stops", new List<ScaleStop> { new ScaleStop { threshold = 0, scale = 1 }, new ScaleStop { threshold = 1400, scale = 1.5f }, new ScaleStop { threshold = 2000, scale = 2 } });
            var panel = CreateRect("Panel", canvas, 10, 10);
            var size = panel.gameObject.AddComponent<ResponsiveSize>();
            Inspector.Set(size, "m_Horizontal", true);
            size.SetHorizontal(300);

            Frames(2);

            Assert.Equal(1.5f, scalerComponent.scaleFactor);
            // 300 screen pixels divided by 1.5 gives 200 canvas units. The height stays at 10
            // because only the horizontal axis is switched on.
            Assert.Equal(200f, panel.rect.width, 3);
            Assert.Equal(10f, panel.rect.height);
        }
    }
}
