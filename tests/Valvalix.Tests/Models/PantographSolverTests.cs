using System;
using Valvalix.HardwareAPI.Kinematics;
using Valvalix.Models.Pantograph;
using Valvalix.Models.Physical;
using Xunit;

namespace Valvalix.Tests.Models
{
    /// <summary>
    /// Both arms raised straight up from bases 2 m apart, 1 m active links and √2 m passive links:
    /// the passive links meet at (1, 2), at -45° and +45° to their active links.
    /// </summary>
    public class PantographSolverTests
    {
        static ForwardPantographSolver CreateSolver(double passiveLength) => new ForwardPantographSolver
        {
            activeJointDistance = new Length(2),
            activeLink1Length = new Length(1),
            activeLink2Length = new Length(1),
            passiveLink1Length = new Length(passiveLength),
            passiveLink2Length = new Length(passiveLength),
            activeJoint1Angle = new Angle(90),
            activeJoint2Angle = new Angle(90),
        };

        [Fact]
        public void ForwardPantographSolverSolvesSymmetricPose()
        {
            Assert.True(CreateSolver(Math.Sqrt(2)).TrySolve(out var solution));

            Assert.Equal(1, solution.endEffectorPosition.x.meters, 6);
            Assert.Equal(2, solution.endEffectorPosition.y.meters, 6);
            Assert.Equal(-45, solution.passiveJoint1Angle.degrees, 6);
            Assert.Equal(45, solution.passiveJoint2Angle.degrees, 6);
        }

        [Fact]
        public void ForwardPantographSolverReportsUnreachablePose()
        {
            Assert.False(CreateSolver(0.5).TrySolve(out var solution));
            Assert.Throws<InvalidOperationException>(() => new ForwardPantographSolver().TrySolve(out solution));
        }

        [Fact]
        public void MathUtilitySolvesSymmetricPose()
        {
            var offsets = new PantographOffsets { l1 = 1, l2 = 1, L1 = Math.Sqrt(2), L2 = Math.Sqrt(2), ap = 2 };

            var solution = MathUtility.Solve(offsets, Math.PI / 2, Math.PI / 2);

            Assert.Equal(1, solution.Pee.x, 6);
            Assert.Equal(2, solution.Pee.y, 6);
        }

        [Fact]
        public void MathUtilityKeepsItsAssemblyModeWhenLambdaIsNegativeOrZero()
        {
            // Active link ends 1.5 m apart, distal links 1 m and 2 m: lambda is -0.25.
            var negative = MathUtility.Solve(new PantographOffsets { l1 = 1, l2 = 1, L1 = 1, L2 = 2, ap = 1.5 }, Math.PI / 2, Math.PI / 2);
            Assert.Equal((-0.25, 1.968246), (Math.Round(negative.Pee.x, 6), Math.Round(negative.Pee.y, 6)));

            // √3 m apart: lambda is 0 and the first distal link stands straight up.
            var zero = MathUtility.Solve(new PantographOffsets { l1 = 1, l2 = 1, L1 = 1, L2 = 2, ap = Math.Sqrt(3) }, Math.PI / 2, Math.PI / 2);
            Assert.Equal((0, 2), (Math.Round(zero.Pee.x, 6), Math.Round(zero.Pee.y, 6)));
        }
    }
}
