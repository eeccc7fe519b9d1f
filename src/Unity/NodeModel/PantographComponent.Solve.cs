using Valvalix.Models.NodeModel;
using UnityEngine;

namespace Valvalix.Unity.NodeModel
{
    public partial class PantographComponent
    {
        /// <summary>
        /// Solves the pantograph from the resolved lengths and active joint angles, then writes the
        /// passive joint angles and the end-effector position into the variables bound to them.
        /// </summary>
        protected override void Solve()
        {
            if (m_Solver.TrySolve(this, out m_Solution))
            {
                Write(ref m_PassiveJoint1Angle, m_Solution.passiveJoint1Angle);
                Write(ref m_PassiveJoint2Angle, m_Solution.passiveJoint2Angle);
                Write(ref m_EndEffectorPosition, m_Solution.endEffectorPosition);
            }
            else if (m_LogErrorOnNoSolution)
            {
                Debug.LogError("The pantograph has no solution for its current inputs.", this);
            }
        }

        /// <summary>
        /// Sets a bound variable; an expression never resolved, or one that is not a variable, is left alone.
        /// </summary>
        private static void Write<T>(ref ResolvedExpression<T> expression, T value)
        {
            if (expression.Equals(default(ResolvedExpression<T>)) || expression.isUndefined || expression.isReadOnly)
            {
                return;
            }
            expression.value = value;
        }
    }
}
