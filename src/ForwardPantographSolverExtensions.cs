/*
 * Lets a ForwardPantographSolver take its joint distance, link lengths and joint angles from any
 * IForwardPantographInputProvider, then solve in one call.
 */
using Valvalix.Models.Pantograph;

namespace Valvalix
{
    public static partial class ForwardPantographSolverExtensions
    {
        public static void SetInputs(this ForwardPantographSolver solver, IForwardPantographInputProvider description)
        {
            solver.activeJointDistance = description.activeJointDistance;
            solver.activeLink1Length = description.activeLink1Length;
            solver.activeLink2Length = description.activeLink2Length;
            solver.passiveLink1Length = description.passiveLink1Length;
            solver.passiveLink2Length = description.passiveLink2Length;
            solver.activeJoint1Angle = description.activeJoint1Angle;
            solver.activeJoint2Angle = description.activeJoint2Angle;
        }

        /// <summary>
        /// Copies the inputs onto the solver before delegating to its own TrySolve. The solver
        /// keeps those inputs after returning, whether or not solving succeeds.
        /// </summary>
        public static bool TrySolve(this ForwardPantographSolver solver, IForwardPantographInputProvider description, out ForwardPantographSolution solution)
        {
            solver.SetInputs(description);
            return solver.TrySolve(out solution);
        }
    }
}
