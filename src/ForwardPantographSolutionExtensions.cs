/*
 * Converts the unit-bearing quantities of a forward pantograph solution and its solver into plain
 * Unity floats and Vector2 values in a length and angle unit the caller chooses. Each method reads
 * every field once, converts it with As or AsVector2, and returns all of them together as a named
 * tuple. Callers can then work in a single unit system without handling the physical quantity
 * types.
 */
using Valvalix.Models.NodeModel;
using Valvalix.Models.Pantograph;
using Valvalix.Models.Physical;
using Valvalix.Unity;
using UnityEngine;

namespace Valvalix
{
    public static class ForwardPantographSolutionExtensions
    {
        public static (Vector2 endEffectorPosition,
            Vector2 passiveJoint1Position, Vector2 passiveJoint2Position,
            float passiveJoint1InteriorAngle, float passiveJoint2Angle)
            As(this ForwardPantographSolution solution, LengthUnit lengthUnit, AngleUnit angleUnit)
        {
            var endEffectorPosition = solution.endEffectorPosition.AsVector2(lengthUnit);
            var passiveJoint1Position = solution.passiveJoint1Position.AsVector2(lengthUnit);
            var passiveJoint2Position = solution.passiveJoint2Position.AsVector2(lengthUnit);
            // The tuple calls this value an interior angle, but it is the solution's
            // passiveJoint1Angle converted to the requested unit with no further adjustment.
            var passiveJoint1InteriorAngle = (float) solution.passiveJoint1Angle.As(angleUnit);
            var passiveJoint2Angle = (float) solution.passiveJoint2Angle.As(angleUnit);
            return (endEffectorPosition,
                passiveJoint1Position, passiveJoint2Position,
                passiveJoint1InteriorAngle, passiveJoint2Angle);
        }
    }

    public static partial class ForwardPantographSolverExtensions
    {
        public static (float activeLink1Length, float activeLink2Length,
            float passiveLink1Length, float passiveLink2Length,
            float jointDistance,
            float activeJoint1Angle, float activeJoint2Angle)
            As(this ForwardPantographSolver solver, LengthUnit lengthUnit, AngleUnit angleUnit)
        {
            var activeLink1Length = (float) solver.activeLink1Length.As(lengthUnit);
            var activeLink2Length = (float) solver.activeLink2Length.As(lengthUnit);
            var passiveLink1Length = (float) solver.passiveLink1Length.As(lengthUnit);
            var passiveLink2Length = (float) solver.passiveLink2Length.As(lengthUnit);
            // The solver's activeJointDistance is returned under the shorter tuple name
            // jointDistance.
            var jointDistance = (float) solver.activeJointDistance.As(lengthUnit);
            var activeJoint1Angle = (float) solver.activeJoint1Angle.As(angleUnit);
            var activeJoint2Angle = (float) solver.activeJoint2Angle.As(angleUnit);
            return (activeLink1Length, activeLink2Length,
                passiveLink1Length, passiveLink2Length,
                jointDistance,
                activeJoint1Angle, activeJoint2Angle);
        }
    }
}
