using System.Linq;
using UnityEngine;
using UnityEngine.StandIn;
using Valvalix.Tests.Devices;
using Valvalix.Unity.NodeModel;
using Xunit;

namespace Valvalix.Tests.Dashboard
{
    public class VisualizerTests : DashboardTest
    {
        static GameObject Find(string name) => Scene.AllGameObjects().First(g => g.name == name);

        [Fact]
        public void DocumentBecomesFramesThatFollowTheSelectedController()
        {
            using var arm = new SimulatedPort("inverse3", 1043, "/dev/ttyACM87");
            var scene = Start();
            RunUntil(() => Screen().Contains("Device ID  1043"));

            // The document's frames, placed by their DH parameters: the base its height above the
            // visualizer, the shoulder and elbow one arm's length further each.
            var frame = Find("Frame: base").GetComponent<FrameComponent>();
            Assert.Equal(0.05f, (frame.transform.position - scene.visualizer.transform.position).magnitude, 3);
            Assert.Equal(0.2f, (Find("Frame: elbow").transform.position - Find("Frame: shoulder").transform.position).magnitude, 3);
            Assert.Equal(3, Scene.AllGameObjects().Count(g => g.name.StartsWith("Frame: ")));

            var elbow = Find("Frame: elbow").transform;
            var upperArm = scene.mapper.mappings[1].transform;
            var (elbowBefore, upperArmBefore) = (elbow.position, upperArm.localRotation);
            var pantograph = Find("Pantograph: pantograph").GetComponent<PantographComponent>();
            RunUntil(() => elbow.position != elbowBefore && upperArm.localRotation != upperArmBefore && pantograph.solution.exists);
            Assert.Equal((float)pantograph.solution.passiveJoint1Angle, scene.mapper.mappings[3].value, 3);
        }
    }
}
