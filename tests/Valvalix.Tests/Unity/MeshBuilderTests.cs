using System.Linq;
using UnityEngine;
using Valvalix.Unity;
using Xunit;

namespace Valvalix.Tests.Unity
{
    public class MeshBuilderTests : SceneTest
    {
        [Fact]
        public void ConeGetsItsMeshFromTheBaseToTheTip()
        {
            var cone = new GameObject("Cone");
            var filter = cone.AddComponent<MeshFilter>();
            cone.AddComponent<Cone3D>();

            var mesh = filter.sharedMesh;
            Assert.Equal("Cone", mesh.name);
            // A base ring and its centre, then five side rings of 32 vertices.
            Assert.Equal(32 + 1 + 5 * 32, mesh.vertices.Length);
            Assert.Equal((32 + 4 * 64) * 3, mesh.triangles.Length);
            Assert.Equal(0.8f, mesh.vertices.Min(v => v.z), 5);
            Assert.Equal(1f, mesh.vertices.Max(v => v.z), 5);
        }
    }
}
