/*
 * Checks that RenderLayer raises onToggle only when visible really changes, and that
 * RenderLayerToggle disables its renderer after a frame.
 */
using System.Collections.Generic;
using UnityEngine;
using Valvalix.Unity;
using Xunit;

namespace Valvalix.Tests.Unity
{
    public class RenderLayerTests : SceneTest
    {
        [Fact]
        public void VisibleFiresOnlyOnARealChangeAndTogglesRenderers()
        {
            var layer = ScriptableObject.CreateInstance<RenderLayer>();
            var seen = new List<bool>();
            layer.onToggle += seen.Add;
            var model = new GameObject("Model");
            var renderer = model.AddComponent<MeshRenderer>();
            model.AddComponent<RenderLayerToggle>().layer = layer;

            // The first false matches the layer's starting state, so only the later true and the
            // final false fire.
            layer.visible = false;
            layer.visible = true;
            layer.visible = true;
            layer.visible = false;
            Frames();

            Assert.Equal(new[] { true, false }, seen);
            Assert.False(renderer.enabled);
        }
    }
}
