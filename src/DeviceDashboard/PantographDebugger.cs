/*
 * Poses a set of joint transforms as a two-chain pantograph linkage and draws its links as debug
 * lines. Each binding string is an expression resolved every frame against the visualizer's
 * expression context, which is captured whenever the visualizer repopulates. Lengths are read in
 * meters and angles in degrees, each resolved with a zero of that unit passed as its default.
 * Joints turn about local Y. Each link length becomes the local X offset of the next transform,
 * and the end effector is placed from a 2D position onto X and Z. Yellow lines show links, and
 * cyan lines join the passive joints to the resolved end effector.
 */
using Valvalix.Models.NodeModel;
using Valvalix.Models.Physical;
using Valvalix.Unity;
using Valvalix.Unity.NodeModel;
using UnityEngine;
using Quaternion = UnityEngine.Quaternion;

namespace Valvalix.DeviceDashboard
{
    [AddComponentMenu("Valvalix/Hardware API/Dev Tools/Pantograph Debugger")]
    public class PantographDebugger : MonoBehaviour
    {
        [SerializeField]
        private NodeTreeVisualizer m_Visualizer;

        [Header("Debug")]
        [SerializeField]
        private Color m_LinkColor = Color.yellow;

        [SerializeField]
        private Color m_SolutionColor = Color.cyan;

        [Header("Bindings")]
        [SerializeField]
        private string m_ActiveJointDistance;

        [SerializeField]
        private string m_ActiveLink1Length;

        [SerializeField]
        private string m_ActiveLink2Length;

        [SerializeField]
        private string m_PassiveLink1Length;

        [SerializeField]
        private string m_PassiveLink2Length;

        [SerializeField]
        private string m_ActiveJoint1Angle;

        [SerializeField]
        private string m_ActiveJoint2Angle;

        [SerializeField]
        private string m_PassiveJoint1Angle;

        [SerializeField]
        private string m_PassiveJoint2Angle;

        [SerializeField]
        private string m_EndEffectorPosition;

        [Header("Joints")]
        [SerializeField]
        private Transform m_ActiveJoint1;

        [SerializeField]
        private Transform m_ActiveJoint2;

        [SerializeField]
        private Transform m_PassiveJoint1;

        [SerializeField]
        private Transform m_PassiveJoint2;

        [SerializeField]
        private Transform m_EndEffector1;

        [SerializeField]
        private Transform m_EndEffector2;

        [SerializeField]
        private Transform m_EndEffector;

        /// <summary>
        /// Null until the first repopulation, so Update draws nothing before then.
        /// </summary>
        private ExpressionResolutionContext m_ExpressionResolutionContext;

        void Awake()
        {
            // Replaced on every repopulation, so bindings always resolve against the newest
            // context.
            m_Visualizer.onRepopulateContext.AddListener(() =>
            {
                m_ExpressionResolutionContext = m_Visualizer.context.expressionResolutionContext;
            });
        }

        // Update is called once per frame
        void Update()
        {
            if (m_ExpressionResolutionContext != null &&
                m_ExpressionResolutionContext.valueParseContext != null &&
                m_ExpressionResolutionContext.valueParseContext.parserProvider != null)
            {
                // Each binding resolves to a Length, and its meter value is cast to float for
                // Unity transforms.
                var activeJointDistance = (float)m_ExpressionResolutionContext.Resolve<Length>(m_ActiveJointDistance, null, Length.Zero(LengthUnit.Meters)).value.meters;

                var activeLink1Length = (float)m_ExpressionResolutionContext.Resolve<Length>(m_ActiveLink1Length, null, Length.Zero(LengthUnit.Meters)).value.meters;
                var activeLink2Length = (float)m_ExpressionResolutionContext.Resolve<Length>(m_ActiveLink2Length, null, Length.Zero(LengthUnit.Meters)).value.meters;
                var passiveLink1Length = (float)m_ExpressionResolutionContext.Resolve<Length>(m_PassiveLink1Length, null, Length.Zero(LengthUnit.Meters)).value.meters;
                var passiveLink2Length = (float)m_ExpressionResolutionContext.Resolve<Length>(m_PassiveLink2Length, null, Length.Zero(LengthUnit.Meters)).value.meters;

                var activeJoint1Angle = (float)m_ExpressionResolutionContext.Resolve<Angle>(m_ActiveJoint1Angle, null, Angle.Zero(AngleUnit.Degrees)).value.degrees;
                var activeJoint2Angle = (float)m_ExpressionResolutionContext.Resolve<Angle>(m_ActiveJoint2Angle, null, Angle.Zero(AngleUnit.Degrees)).value.degrees;
                var passiveJoint1Angle = (float)m_ExpressionResolutionContext.Resolve<Angle>(m_PassiveJoint1Angle, null, Angle.Zero(AngleUnit.Degrees)).value.degrees;
                var passiveJoint2Angle = (float)m_ExpressionResolutionContext.Resolve<Angle>(m_PassiveJoint2Angle, null, Angle.Zero(AngleUnit.Degrees)).value.degrees;
                var endEffectorPosition = m_ExpressionResolutionContext.Resolve<Length2>(m_EndEffectorPosition, null, Length2.Zero(LengthUnit.Meters)).value.AsVector2(LengthUnit.Meters);
                // Active joint 2 is placed along its parent's X axis; for example, 0.1 m gives
                // (0.1, 0, 0).
                m_ActiveJoint2.localPosition = new Vector3(activeJointDistance, 0, 0);
                // Angles are negated because a positive Unity Y rotation turns clockwise seen from
                // above. With the sign flipped, 90 degrees gives Euler(0, -90, 0), which turns
                // local +X onto +Z.
                m_ActiveJoint1.localRotation = Quaternion.Euler(0, -activeJoint1Angle, 0);
                m_ActiveJoint2.localRotation = Quaternion.Euler(0, -activeJoint2Angle, 0);
                // Link lengths set local X offsets, so each transform moves along its parent's
                // rotated X axis.
                m_PassiveJoint1.localPosition = new Vector3(activeLink1Length, 0, 0);
                m_PassiveJoint2.localPosition = new Vector3(activeLink2Length, 0, 0);
                m_PassiveJoint1.localRotation = Quaternion.Euler(0, -passiveJoint1Angle, 0);
                m_PassiveJoint2.localRotation = Quaternion.Euler(0, -passiveJoint2Angle, 0);
                m_EndEffector1.localPosition = new Vector3(passiveLink1Length, 0, 0);
                m_EndEffector2.localPosition = new Vector3(passiveLink2Length, 0, 0);
                // The 2D x goes to X and y goes to Z at zero height; for example, (0.05, 0.12) m
                // becomes (0.05, 0, 0.12).
                m_EndEffector.localPosition = new Vector3(endEffectorPosition.x, 0, endEffectorPosition.y);
                // Debug.DrawLine lasts one frame by default, so the lines are redrawn each Update.
                Debug.DrawLine(m_ActiveJoint1.position, m_ActiveJoint2.position, m_LinkColor);
                Debug.DrawLine(m_ActiveJoint1.position, m_PassiveJoint1.position, m_LinkColor);
                Debug.DrawLine(m_ActiveJoint2.position, m_PassiveJoint2.position, m_LinkColor);
                Debug.DrawLine(m_PassiveJoint1.position, m_EndEffector1.position, m_LinkColor);
                Debug.DrawLine(m_PassiveJoint2.position, m_EndEffector2.position, m_LinkColor);
                // The cyan lines end at the resolved end effector, not at the EndEffector1 or
                // EndEffector2 tips, so any gap between the chains and the resolved point shows
                // up.
                Debug.DrawLine(m_PassiveJoint1.position, m_EndEffector.position, m_SolutionColor);
                Debug.DrawLine(m_PassiveJoint2.position, m_EndEffector.position, m_SolutionColor);
            }
        }
    }
}
