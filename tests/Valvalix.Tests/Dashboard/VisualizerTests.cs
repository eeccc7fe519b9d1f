/*
 * Checks the dashboard's 3D visualizer: where the document's frames and pantograph sit, how the
 * arm model follows the selected controller, the display options and their restore at the next
 * start, the pantograph solve and variable debugger, and the markers and the fade. Objects are
 * found by name among active ones only, and positions are compared to three decimals, or two for
 * the end effector. Tests without an arm run two frames after Start before looking up the
 * document's objects.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.StandIn;
using Angle = Valvalix.Models.Physical.Angle;
using AngleUnit = Valvalix.Models.Physical.AngleUnit;
using Valvalix.Tests.Devices;
using Valvalix.Unity.NodeModel;
using Xunit;

namespace Valvalix.Tests.Dashboard
{
    public class VisualizerTests : DashboardTest
    {
        /// <summary>
        /// Only active objects count, so a hidden object with the same name is skipped; First
        /// throws if none is found.
        /// </summary>
        static GameObject Find(string name) => Scene.AllGameObjects().First(g => g.activeInHierarchy && g.name == name);

        [Fact]
        public void DocumentBecomesFramesThatFollowTheSelectedController()
        {
            using var arm = new SimulatedPort("inverse3", 1043, "/dev/ttyACM87");
            var scene = Start();
            // A scale of one marks the visualizer as fully shown for the selected controller.
            RunUntil(() => Screen().Contains("Device ID  1043") && scene.visualizer.transform.localScale == Vector3.one);

            // The document's frames, placed by their DH parameters: the base its height above the
            // visualizer, the shoulder and elbow one arm's length further each.
            var frame = Find("Frame: base").GetComponent<FrameComponent>();
            Assert.Equal(0.05f, (frame.transform.position - scene.visualizer.transform.position).magnitude, 3);
            Assert.Equal(0.2f, (Find("Frame: elbow").transform.position - Find("Frame: shoulder").transform.position).magnitude, 3);
            // Exactly three frames exist: base, shoulder and elbow.
            Assert.Equal(3, Scene.AllGameObjects().Count(g => g.name.StartsWith("Frame: ")));

            var elbow = Find("Frame: elbow").transform;
            var upperArm = scene.mapper.mappings[1].transform;
            // The elbow's world position and the upper arm's rotation are recorded, so the next
            // wait proves that both move with the device.
            var (elbowBefore, upperArmBefore) = (elbow.position, upperArm.localRotation);
            var pantograph = Find("Pantograph: pantograph").GetComponent<PantographComponent>();
            RunUntil(() => elbow.position != elbowBefore && upperArm.localRotation != upperArmBefore && pantograph.solution.exists);
            // The fourth mapping's value tracks the pantograph's passive joint angle to three
            // decimals.
            Assert.Equal((float)pantograph.solution.passiveJoint1Angle, scene.mapper.mappings[3].value, 3);
            // The arm model turns its upper arm by the degrees the document's shoulder takes.
            Assert.InRange(scene.mapper.mappings[1].value - pantograph.activeJoint1Angle.degrees, -1, 1);
        }

        [Fact]
        public void OptionsApplyAndAreRestoredAtTheNextStart()
        {
            var scene = Start();
            Frames(2);
            var armPart = Find("Base").GetComponent<MeshRenderer>();
            // The shaded material is the default.
            Assert.Equal("Shaded", armPart.sharedMaterial.name);

            // Each click flips one option away from its default.
            foreach (var option in new[] { "Show Axes", "Flat Shading", "Unity Matrix" }) Player.Type("click " + option);
            Frames(2);
            // Run before and after the restart so both scenes are held to the same choices: axes
            // hidden, plane shown, flat materials, the base frame's matrix a turn of -90 degrees
            // about X, and only the Flat Shading toggle on.
            void AssertChosen()
            {
                Assert.False(Find("X").GetComponent<MeshRenderer>().enabled);
                Assert.True(Find("Plane").GetComponent<MeshRenderer>().enabled);
                Assert.Equal("Flat", armPart.sharedMaterial.name);
                Assert.Equal("Flat", Find("Joint").GetComponent<MeshRenderer>().sharedMaterial.name);
                Assert.Equal(Matrix4x4.Rotate(Quaternion.Euler(-90, 0, 0)), Find("Frame: base").GetComponent<FrameComponent>().graphicsMatrix);
                Assert.Equal((false, true, false), (Find("Shaded Shading").GetComponent<UnityEngine.UI.Toggle>().isOn, Find("Flat Shading").GetComponent<UnityEngine.UI.Toggle>().isOn, Find("Show Axes").GetComponent<UnityEngine.UI.Toggle>().isOn));
            }
            AssertChosen();

            Player.Reset();
            PlayerPrefs.Reload();
            scene = Start();
            Frames(2);
            // The renderer is fetched again because the restarted scene has new objects.
            armPart = Find("Base").GetComponent<MeshRenderer>();
            AssertChosen();
        }

        [Fact]
        public void PantographSolvesOnAFreshPairOfAnglesAndTheDebuggerWatchesEachVariable()
        {
            var scene = Start();
            Frames(2);
            var pantograph = Find("Pantograph: pantograph").GetComponent<PantographComponent>();
            var variables = scene.visualizer.context.expressionResolutionContext;
            // Setting both joints gives a fresh pair, and the solution is ready at once, without a
            // frame.
            variables.SetVariableValue("joint1", new Angle(40, AngleUnit.Degrees));
            variables.SetVariableValue("joint2", new Angle(-60, AngleUnit.Degrees));
            var solved = pantograph.solution;
            Assert.True(solved.exists);
            // Arm 1 alone makes no fresh pair, so its solve waits for the frame.
            variables.SetVariableValue("joint1", new Angle(45, AngleUnit.Degrees));
            Assert.Equal(solved.passiveJoint1Angle.degrees, pantograph.solution.passiveJoint1Angle.degrees);

            // A variable listed twice is watched once, and the watches after it still are.
            var holder = new GameObject("Debugger");
            // Components on an inactive object do not start until it is activated, so the private
            // fields are in place before the debugger runs.
            holder.SetActive(false);
            var debugger = holder.AddComponent<NodeTreeVariableDebugger>();
            Inspector.Set(debugger, "m_NodeTreeVisualizer", scene.visualizer);
            var watches = new[] { "joint1", "joint1", "joint2" }.Select(v => new NodeTreeVariableDebugger.Watch { variable = v }).ToList();
            Inspector.Set(debugger, "m_WatchList", watches);
            holder.SetActive(true);
            // Marking the context dirty and running two frames lets the debugger bind its watches.
            scene.visualizer.SetContextDirty();
            Frames(2);
            // Only the first of the two joint1 watches binds; joint2, listed after the duplicate,
            // still binds.
            Assert.Equal(new[] { true, false, true }, watches.Select(w => w.bound));
            scene.visualizer.context.expressionResolutionContext.SetVariableValue("joint2", new Angle(-50, AngleUnit.Degrees));
            // The watch value updates as soon as the variable is set, without a frame, and reads
            // as the Angle's ToString.
            Assert.Equal(new Angle(-50, AngleUnit.Degrees).ToString(), watches[2].value);
        }

        [Fact]
        public void MarkersFollowThePantographAndTheFadeShowsTheVisualizer()
        {
            using var arm = new SimulatedPort("inverse3", 1044, "/dev/ttyACM86");
            var scene = Start();
            Frames(2);
            // Before any controller is selected, the visualizer has zero scale and the grid zero
            // size.
            Assert.Equal((Vector3.zero, 0f), (scene.visualizer.transform.localScale, scene.grid.size));

            RunUntil(() => Screen().Contains("Device ID  1044") && scene.visualizer.transform.localScale == Vector3.one);
            Assert.Equal(1f, scene.grid.size);
            var pantograph = Find("Pantograph: pantograph").GetComponent<PantographComponent>();
            var solution = pantograph.solution;
            // The condition assigns solution on each check, so it holds the first solution that
            // exists.
            RunUntil(() => (solution = pantograph.solution).exists);
            // The passive joint marker sits 0.2 along local x and the second active joint 0.04.
            Assert.Equal(0.2f, Find("PassiveJoint1").transform.localPosition.x, 3);
            Assert.Equal(0.04f, Find("ActiveJoint2").transform.localPosition.x, 3);
            // The end-effector marker's local position is compared with the solution's 2D point in
            // meters: solution x against marker x, and solution y against marker z, to two
            // decimals.
            var (endEffector, solved) = (((Transform)Inspector.Get(scene.pantographDebugger, "m_EndEffector")).localPosition, solution.endEffectorPosition.AsVector2(Valvalix.Models.Physical.LengthUnit.Meters));
            Assert.True(solved != Vector2.zero);
            Assert.Equal(solved.x, endEffector.x, 2);
            Assert.Equal(solved.y, endEffector.z, 2);
            Assert.Equal(Find("Frame: shoulder").transform.position, scene.pantographDebugger.transform.position);

            // A destroyed constraint moves the markers no more.
            Object.Destroy(scene.pantographDebugger.GetComponent<Valvalix.DeviceDashboard.NodeTreePositionConstraint>());
            // Destroy takes effect at the end of a frame, so one frame runs before the markers'
            // position is recorded.
            Frames(1);
            var (markers, shoulder) = (scene.pantographDebugger.transform.position, Find("Frame: shoulder").transform.position);
            // The wait proves the shoulder moves while the markers stay where they were.
            RunUntil(() => Find("Frame: shoulder").transform.position != shoulder);
            Assert.Equal(markers, scene.pantographDebugger.transform.position);

            arm.Unplug();
            // Unplugging the only arm shrinks the visualizer and the grid back to zero.
            RunUntil(() => scene.visualizer.transform.localScale == Vector3.zero && scene.grid.size == 0);
        }
    }
}
