using System;
using System.Collections.Generic;
using System.Linq;
using Valvalix.Models.NodeModel;
using Valvalix.Models.Pantograph;
using Valvalix.Models.Physical;
using UnityEngine;

namespace Valvalix.Unity.NodeModel
{
    /// <summary>
    /// A solver that operates on four links that either positions a haptic cursor
    /// (forward solver) or joint angles (inverse solver) to smoothly track a point in 3D
    /// space.
    /// </summary>
    /// <list type="bullet">
    /// <item>
    ///     <description>Pantographs utilize two arms. Each arm has two links.</description>
    /// </item>
    /// <item>
    ///     <description>
    ///         Each arm contains two links (rods or appendages). One link is
    ///         typically influenced kinematically (user input) - active link number 1 is the larger link.
    ///     </description>
    /// </item>
    /// <item>
    ///     <description>Link number one of arm one and two have equal length and vice-versa.</description>
    /// </item>
    /// <item>
    ///     <description>Arms are called proximal/distal out/in; based on the distance from the user.</description>
    /// </item>
    /// </list>
    [DefaultExecutionOrder(-100)]
    public partial class PantographComponent : SolverNodeComponent<PantographNode>, IForwardPantographInputProvider
    {
        /// <summary>
        /// Indexed [arm, link]: arm 0 or 1 comes from role 1 or 2, link 0 is the active link and
        /// link 1 the passive link.
        /// </summary>
        private ResolvedExpression<Length>[,] m_Lengths = new ResolvedExpression<Length>[2, 2];
        private ResolvedExpression<Length> m_Distance;
        private ResolvedExpression<Angle> m_ActiveJoint1Angle;
        private ResolvedExpression<Angle> m_PassiveJoint1Angle;
        private ResolvedExpression<Angle> m_ActiveJoint2Angle;
        private ResolvedExpression<Angle> m_PassiveJoint2Angle;
        private ResolvedExpression<Length2> m_EndEffectorPosition;

        private bool[] m_Flags = new bool[2];
        private ForwardPantographSolver m_Solver = new ForwardPantographSolver();
        private ForwardPantographSolution m_Solution;

        [SerializeField] private PantographGizmoDrawer m_GizmoDrawer = new PantographGizmoDrawer();
        [SerializeField] private bool m_LogErrorOnNoSolution;
        /// <summary>
        /// Static and cleared on each ResolveAll, so it only tracks the roles still free during one
        /// resolution pass.
        /// </summary>
        private static HashSet<int> s_Roles = new HashSet<int>();

        /// <summary>
        /// The distance between the active joint 1 and 2.
        /// </summary>
        public Length activeJointDistance => m_Distance;

        /// <summary>
        /// The length of active link one.
        /// </summary>
        public Length activeLink1Length => m_Lengths[0, 0];

        /// <summary>
        /// Length of active link two.
        /// </summary>
        public Length activeLink2Length => m_Lengths[1, 0];

        /// <summary>
        /// The length of passive link one.
        /// </summary>
        public Length passiveLink1Length => m_Lengths[0, 1];

        /// <summary>
        /// Length of passive link two.
        /// </summary>
        public Length passiveLink2Length => m_Lengths[1, 1];

        /// <summary>
        /// The first angle of the active joint path tuple.
        /// </summary>
        public Angle activeJoint1Angle => m_ActiveJoint1Angle;

        /// <summary>
        /// The second angle of the active joint path tuple.
        /// </summary>
        public Angle activeJoint2Angle => m_ActiveJoint2Angle;

        public ForwardPantographSolver solver => m_Solver;

        /// <summary>
        /// The current solution to the pantograph IK - the endpoint, each
        /// link's angle and hypotenuse.
        /// </summary>
        public ForwardPantographSolution solution => m_Solution;

        protected override bool dirtyGraphicsOnSolve => true;

        /// <summary>
        /// Solves as soon as both arms have reported a new active angle, so a solve uses a fresh
        /// pair; for example arm 1 then arm 2 gives one solve on the second call.
        /// </summary>
        private void QueueSolve(int role)
        {
            var armIndex = role - 1;
            m_Flags[armIndex] = true;
            SetSolutionDirty();
            if (m_Flags[1 - armIndex])
            {
                // Both flags are cleared, so the next solve waits for a new pair again.
                m_Flags[0] = false;
                m_Flags[1] = false;
                Solve();
            }
        }

        /// <summary>
        /// Returns a reference so Resolve can write the resolved expression directly into the
        /// matching field for role 1 or 2; any other role throws.
        /// </summary>
        private ref ResolvedExpression<Angle> ActiveJointAngle(int role)
        {
            switch (role)
            {
                case 1: return ref m_ActiveJoint1Angle;
                case 2: return ref m_ActiveJoint2Angle;
            }
            throw new ArgumentOutOfRangeException(nameof(role));
        }

        private ref ResolvedExpression<Angle> PassiveJointAngle(int role)
        {
            switch (role)
            {
                case 1: return ref m_PassiveJoint1Angle;
                case 2: return ref m_PassiveJoint2Angle;
            }
            throw new ArgumentOutOfRangeException(nameof(role));
        }

        private void ResolveArmBindings(ArmNode armNode, int role)
        {
            const int linkCount = 2;
            var armIndex = role - 1;

            for (int i = 0; i < linkCount; i++)
            {
                if (armNode.lengths.Count > i)
                {
                    // A length that fails to resolve becomes a zero length.
                    m_Lengths[armIndex, i] = expressionResolutionContext.Resolve(armNode.lengths[i], fallback: Length.Zero());
                }
                else
                {
                    Debug.LogError($"Missing arm length value. Expected {linkCount}, found {armNode.lengths.Count}.");
                }
            }

            var activeCount = 0;
            var passiveCount = 0;
            foreach (var child in armNode.children)
            {
                if (child is ActiveJointNode activeJointNode)
                {
                    // Only active joint changes trigger solving; passive joints are resolved
                    // without a callback.
                    Resolve(out ActiveJointAngle(role), activeJointNode.binding, (Angle angle) => QueueSolve(role), Angle.Zero());
                    activeCount++;
                }
                else if (child is PassiveJointNode passiveJointNode)
                {
                    Resolve(out PassiveJointAngle(role), passiveJointNode.binding);
                    passiveCount++;
                }
            }
            // Miscounts are only logged; with several active joints the last one resolved
            // overwrites the field.
            if (activeCount == 0)
            {
                Debug.LogError($"Missing active joint for arm {role}.");
            }
            else if (activeCount > 1)
            {
                Debug.LogError($"Multiple active joints defined for arm {role}.");
            }
            if (passiveCount == 0)
            {
                Debug.LogError($"Missing passive joint for arm {role}.");
            }
            else if (passiveCount > 1)
            {
                Debug.LogError($"Multiple passive joints defined for arm {role}.");
            }
        }

        private void ResolveEndEffectorBinding(EndEffectorNode endEffectorNode)
        {
            Resolve(out m_EndEffectorPosition, endEffectorNode.binding);
        }

        protected override void ResolveAll()
        {
            m_Distance = expressionResolutionContext.Resolve(node.distance, fallback: Length.Zero());
            s_Roles.Clear();
            s_Roles.Add(1);
            s_Roles.Add(2);
            var endEffectorResolved = false;
            foreach (var child in node.children)
            {
                if (child is ArmNode armNode)
                {
                    var role = armNode.role;
                    // Arms keep their declared role if it is still free; a duplicate or invalid
                    // role takes whichever free role the set yields first, and a third arm is
                    // skipped.
                    if (s_Roles.Contains(role))
                    {
                        s_Roles.Remove(role);
                    }
                    else if (s_Roles.Count > 0)
                    {
                        Debug.LogWarning("Overriding default arm role assignment.", this);
                        role = s_Roles.First();
                    }
                    else
                    {
                        Debug.LogError("Failed to assign arm role.", this);
                        continue;
                    }

                    ResolveArmBindings(armNode, role);
                }
                else if (child is EndEffectorNode endEffectorNode)
                {
                    // Only the first end effector is bound; later ones are logged and ignored.
                    if (endEffectorResolved)
                    {
                        Debug.LogError("Multiple end effectors defined.", this);
                    }
                    else
                    {
                        ResolveEndEffectorBinding(endEffectorNode);
                        endEffectorResolved = true;
                    }
                }
            }
        }

        private void OnDrawGizmosSelected()
        {
            m_GizmoDrawer.DrawGizmos(transform, m_Solver, m_Solution, LengthUnit.Meters, AngleUnit.Degrees);
        }
    }
}
