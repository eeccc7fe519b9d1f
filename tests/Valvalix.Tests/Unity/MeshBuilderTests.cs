/*
 * Checks the generated meshes and small scene helpers. It counts the vertices and triangles of the
 * cone and arrow meshes, which land in the MeshFilter as soon as the component is added, and
 * checks their z extent. It also checks the lines a GridHelper spawns from its extent and spacing,
 * and checks that Recolor tints a per-renderer material while the shared one keeps its colour.
 * Last, it checks that GraphicBlendMode swaps an Image's material.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Valvalix.Unity;
using Valvalix.Unity.UI;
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

            // The mesh is on the filter right after AddComponent, with no frame run.
            var mesh = filter.sharedMesh;
            Assert.Equal("Cone", mesh.name);
            // A base ring and its centre, then five side rings of 32 vertices.
            Assert.Equal(32 + 1 + 5 * 32, mesh.vertices.Length);
            // A fan of 32 triangles closes the base, and each of the four bands between the five
            // side rings takes two triangles per ring vertex, so 64.
            Assert.Equal((32 + 4 * 64) * 3, mesh.triangles.Length);
            Assert.Equal(0.8f, mesh.vertices.Min(v => v.z), 5);
            Assert.Equal(1f, mesh.vertices.Max(v => v.z), 5);
        }

        [Fact]
        public void ArrowGetsItsMeshAlongZAndTheGridHelperItsLines()
        {
            var arrow = new GameObject("Arrow");
            var filter = arrow.AddComponent<MeshFilter>();
            arrow.AddComponent<Arrow3D>();
            var mesh = filter.sharedMesh;
            // The cone as above, then a five-sided shaft with its back cap.
            Assert.Equal(32 + 1 + 5 * 32 + 3 * 5 + 1, mesh.vertices.Length);
            // The shaft reaches back to z 0, so the whole arrow spans 0 to 1 along z.
            Assert.Equal((0f, 1f), (mesh.vertices.Min(v => v.z), mesh.vertices.Max(v => v.z)));

            var helper = new GameObject("Grid").AddComponent<GridHelper>();
            // With extent 2 and spacing 0.5, each axis gets lines at -1, -0.5, 0, 0.5 and 1.
            Inspector.Set(helper, "m_Extent", 2);
            Inspector.Set(helper, "m_Spacing", 0.5f);
            Frames();
            var lines = helper.GetComponentsInChildren<LineRenderer>();
            // Five lines along each axis, the first one spacing times the extent to the left.
            Assert.Equal(10, lines.Length);
            var first = lines[0].GetPositions();
            // The first line runs along z from 1 to -1 at x -1.
            Assert.Equal((new Vector3(-1, 0, 1), new Vector3(-1, 0, -1)), (first[0], first[^1]));
        }

        [Fact]
        public void RecolorTintsItsOwnMaterialAndBlendModeSwapsTheGraphicsMaterial()
        {
            var part = new GameObject("Part");
            var shared = new Material();
            shared.SetColor("_Color", Color.white);
            part.AddComponent<MeshRenderer>().sharedMaterial = shared;
            var recolor = part.AddComponent<Recolor>();
            // ColorProperty is a non-public nested type, so the test creates it by reflection and
            // adds it to the private list.
            var property = System.Activator.CreateInstance(typeof(Recolor).GetNestedType("ColorProperty", System.Reflection.BindingFlags.NonPublic));
            Inspector.Set(property, "m_PropertyName", "_Color");
            Inspector.Set(property, "m_MultiplyColor", new Color(0.5f, 0.5f, 0.5f, 1));
            var properties = (System.Collections.IList)Inspector.Get(recolor, "m_ColorProperties");
            properties.Add(property);
            recolor.color = Color.red;
            Frames();
            // Multiplying red by (0.5, 0.5, 0.5, 1) gives (0.5, 0, 0, 1) on the renderer's own
            // material, while the shared material stays white.
            Assert.Equal(new Color(0.5f, 0, 0, 1), part.GetComponent<MeshRenderer>().material.GetColor("_Color"));
            Assert.Equal(Color.white, shared.GetColor("_Color"));

            var image = new GameObject("Image").AddComponent<Image>();
            var blend = image.gameObject.AddComponent<GraphicBlendMode>();
            var multiply = new Material();
            Inspector.Set(blend, "m_MultiplyMaterial", multiply);
            blend.SetBlendMode(BlendMode.Multiply);
            // SetBlendMode takes effect at once, without a frame, and puts the multiply material
            // on the Image.
            Assert.Same(multiply, image.material);
        }
    }
}
