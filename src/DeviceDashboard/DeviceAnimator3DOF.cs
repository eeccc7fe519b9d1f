/*
 * Each frame copies the device's measured joint angles into an AngleMapper. When the pantograph on
 * the visualizer or its children has a forward solution, it also drives the two passive joints
 * from that solution plus fixed offsets.
 */
using Valvalix.DeviceDashboard;
using Valvalix.Models;
using Valvalix.Models.Pantograph;
using Valvalix.Models.Physical;
using Valvalix.Unity.NodeModel;
using UnityEngine;

namespace Valvalix.DeviceDashboard
{
    [AddComponentMenu("Valvalix/3DOF Device Animator")]
    public class DeviceAnimator3DOF : MonoBehaviour
    {
        public HapticThreadDataProvider dataProvider;
        public NodeTreeVisualizer visualizer;
        public AngleMapper mapper;

        public float passiveJoint1Angle;
        public float passiveJoint2Angle;

        public int passiveJoint1Index;
        public int passiveJoint2Index;
        
        public float passiveJoint1Offset;
        public float passiveJoint2Offset;
        
        /// <summary>
        /// LateUpdate runs after every Update of the frame. The mapper needs at least three
        /// mappings, and both passive indices must fall inside its array.
        /// </summary>
        void LateUpdate()
        {
            // The provider's angle channels: 0 is joint 1, 1 is joint 2, 2 is the end effector.
            if(dataProvider.TryGetValue<Angle, float>(0, out float joint1Angle) &&
               dataProvider.TryGetValue<Angle, float>(1, out float joint2Angle) &&
               dataProvider.TryGetValue<Angle, float>(2, out float endEffectorAngle))
            {
                // These are set only when all three reads succeed; otherwise the mappings keep
                // last frame's angles.
                mapper.mappings[0].value = joint1Angle;
                mapper.mappings[1].value = joint2Angle;
                mapper.mappings[2].value = endEffectorAngle;
            }

            PantographComponent pantographComponent = visualizer.GetComponentInChildren<PantographComponent>();
            if (pantographComponent != null)
            {
                ForwardPantographSolution solution = pantographComponent.solution;
                if (solution.exists)
                {
                    passiveJoint1Angle = (float)solution.passiveJoint1Angle;
                    passiveJoint2Angle = (float)solution.passiveJoint2Angle;

                    // For example, index 3, offset 90 and a solved angle of 20 set mapping 3 to
                    // 110. With no solution, the fields and mappings keep their last values.
                    mapper.mappings[passiveJoint1Index].value = passiveJoint1Angle + passiveJoint1Offset;
                    mapper.mappings[passiveJoint2Index].value = passiveJoint2Angle + passiveJoint2Offset;
                }
            }
        }
    }
}
