/*
 * Lets a pantograph's link lengths and active joint angles be edited in the inspector and draws
 * the forward-kinematics result as gizmos. The component is its own input provider: the properties
 * wrap the serialized floats as Length in meters and Angle in degrees. The solver reads those
 * properties, and the gizmo drawer renders the solution in this transform's space.
 */
using Valvalix.Models;
using Valvalix.Models.Pantograph;
using Valvalix.Models.Physical;
using Valvalix.Unity.NodeModel;
using UnityEngine;

namespace Valvalix.DeviceDashboard
{
    [AddComponentMenu("tAPI/Debug/Debug Pantograph Solver (Forward)")]
    public class DebugForwardPantographSolver : MonoBehaviour, IForwardPantographInputProvider
    {
        private const LengthUnit LENGTH_UNIT = LengthUnit.Meters;
        private const AngleUnit ANGLE_UNIT = AngleUnit.Degrees;

        [Header("Hardware Constants (Meters)")]
        [SerializeField] private float m_ActiveJointDistance = 0.2f;

        [Space]
        [SerializeField] private float m_ActiveLink1Length = 0.2f;
        [SerializeField] private float m_PassiveLink1Length = 0.2f;

        [Space]
        [SerializeField] private float m_ActiveLink2Length = 0.2f;
        [SerializeField] private float m_PassiveLink2Length = 0.2f;

        [Header("Device Angles (Degrees)"),]
        [SerializeField] private float m_ActiveJoint1Angle = 120.00f;
        [SerializeField] private float m_ActiveJoint2Angle = 60.00f;

        [SerializeField] PantographGizmoDrawer m_GizmoDrawer = new PantographGizmoDrawer();

        /// <summary>
        /// Each read builds a new value from the current field, so inspector edits show on the next
        /// gizmo pass.
        /// </summary>
        public Length activeJointDistance => new Length(m_ActiveJointDistance, LENGTH_UNIT);
        public Length activeLink1Length => new Length(m_ActiveLink1Length, LENGTH_UNIT);
        public Length activeLink2Length => new Length(m_ActiveLink2Length, LENGTH_UNIT);
        public Length passiveLink1Length => new Length(m_PassiveLink1Length, LENGTH_UNIT);
        public Length passiveLink2Length => new Length(m_PassiveLink2Length, LENGTH_UNIT);

        public Angle activeJoint1Angle => new Angle(m_ActiveJoint1Angle, ANGLE_UNIT);
        public Angle activeJoint2Angle => new Angle(m_ActiveJoint2Angle, ANGLE_UNIT);

        private ForwardPantographSolver m_Solver = new ForwardPantographSolver();

        protected virtual void OnDrawGizmos()
        {
            // Solves again on every gizmo draw, because any field may have changed since the last
            // one.
            m_Solver.TrySolve(this, out ForwardPantographSolution solution);
            m_GizmoDrawer.DrawGizmos(transform, m_Solver, solution, LENGTH_UNIT, ANGLE_UNIT);
        }
    }
}
