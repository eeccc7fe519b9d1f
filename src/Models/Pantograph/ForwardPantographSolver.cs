/*
 * Solves the forward kinematics of a five-bar pantograph: from two active joint angles and four
 * link lengths, it finds where the passive links meet. Inputs are set through Length and Angle
 * properties and held as nullable meters and radians. TrySolve will not run until all seven inputs
 * are set. The first active joint sits at the origin and the second on the x axis at the active
 * joint distance. The result is a ForwardPantographSolution whose exists flag is also the return
 * value.
 */
using System;
using System.Linq;
using Valvalix.Models.Physical;

namespace Valvalix.Models.Pantograph
{
    public class ForwardPantographSolver
    {
        /// <summary>
        /// Each input is null until first set. The getters report 0 for an unset input, but
        /// TrySolve treats it as missing.
        /// </summary>
        private double? m_ActiveJointDistance;

        private double? m_ActiveLink1Length;
        private double? m_ActiveLink2Length;
        private double? m_PassiveLink1Length;
        private double? m_PassiveLink2Length;

        private double? m_ActiveJoint1Angle;
        private double? m_ActiveJoint2Angle;

        public Length activeJointDistance { get => new Length(m_ActiveJointDistance ?? 0.0, LengthUnit.Meters); set => m_ActiveJointDistance = value.meters; }

        public Length activeLink1Length { get => new Length(m_ActiveLink1Length ?? 0.0, LengthUnit.Meters); set => m_ActiveLink1Length = value.meters; }
        public Length activeLink2Length { get => new Length(m_ActiveLink2Length ?? 0.0, LengthUnit.Meters); set => m_ActiveLink2Length = value.meters; }
        public Length passiveLink1Length { get => new Length(m_PassiveLink1Length ?? 0.0, LengthUnit.Meters); set => m_PassiveLink1Length = value.meters; }
        public Length passiveLink2Length { get => new Length(m_PassiveLink2Length ?? 0.0, LengthUnit.Meters); set => m_PassiveLink2Length = value.meters; }

        public Angle activeJoint1Angle { get => new Angle(m_ActiveJoint1Angle ?? 0.0, AngleUnit.Radians); set => m_ActiveJoint1Angle = value.radians; }
        public Angle activeJoint2Angle { get => new Angle(m_ActiveJoint2Angle ?? 0.0, AngleUnit.Radians); set => m_ActiveJoint2Angle = value.radians; }

        /// <summary>
        /// Lists every unset input at once, not just the one that CheckInput stopped on.
        /// </summary>
        private void ThrowMissingInputs()
        {
            var missingInputVars = new (double?, string)[]
            {
                (m_ActiveJointDistance, nameof(m_ActiveJointDistance)),
                (m_ActiveJoint1Angle, nameof(m_ActiveJoint1Angle)),
                (m_ActiveJoint2Angle, nameof(m_ActiveJoint2Angle)),
                (m_ActiveLink1Length, nameof(m_ActiveLink1Length)),
                (m_ActiveLink2Length, nameof(m_ActiveLink2Length)),
                (m_PassiveLink1Length, nameof(m_PassiveLink1Length)),
                (m_PassiveLink2Length, nameof(m_PassiveLink2Length))
            }.Where(tuple => !tuple.Item1.HasValue).Select(tuple => tuple.Item2);

            var missingInputVarsString = string.Join(", ", missingInputVars);

            throw new InvalidOperationException("Cannot solve, the following inputs are missing: " + missingInputVarsString);
        }

        private void CheckInput(in double? input)
        {
            if (!input.HasValue)
            {
                ThrowMissingInputs();
            }
        }

        private void CheckInputs()
        {
            CheckInput(in m_ActiveJointDistance);
            CheckInput(in m_ActiveJoint1Angle);
            CheckInput(in m_ActiveJoint2Angle);
            CheckInput(in m_ActiveLink1Length);
            CheckInput(in m_ActiveLink2Length);
            CheckInput(in m_PassiveLink1Length);
            CheckInput(in m_PassiveLink2Length);
        }

        public bool TrySolve(out ForwardPantographSolution solution)
        {
            // Unset inputs surface as InvalidOperationException rather than as a false return.
            try
            {
                CheckInputs();
            }
            catch(InvalidOperationException ex)
            {
                throw new InvalidOperationException(ex.Message);
            }

            var a1 = m_ActiveJoint1Angle.Value;
            var a2 = m_ActiveJoint2Angle.Value;
            var upperLink1Length = m_ActiveLink1Length.Value;
            var upperLink2Length = m_ActiveLink2Length.Value;
            var lowerLink1Length = m_PassiveLink1Length.Value;
            var lowerLink2Length = m_PassiveLink2Length.Value;
            var dim = m_ActiveJointDistance.Value;

            var ox = 0f;
            var oy = 0f;

            // E is the second active joint. B and D are the far ends of active links 1 and 2, and
            // they are also the passive joint positions.
            var xE = ox + dim;
            var yE = oy;
            double xB = ox + Math.Cos(a1) * upperLink1Length;
            double yB = oy + Math.Sin(a1) * upperLink1Length;
            double xD = xE + Math.Cos(a2) * upperLink2Length;
            double yD = yE + Math.Sin(a2) * upperLink2Length;
            double xBD = xD - xB;
            double yBD = yD - yB;
            var lBD = Math.Sqrt(xBD * xBD + yBD * yBD);
            // c2 is the angle at B between BD and BC, from the law of cosines: cos c2 = (l1² +
            // lBD² − l2²) / (2·l1·lBD). When the passive links cannot span BD, the Acos argument
            // falls outside [−1, 1], so c2 is NaN, and the NaN carries into C.
            var c2 = Math.Acos(-(lowerLink2Length * lowerLink2Length - lBD * lBD - lowerLink1Length * lowerLink1Length) / (2.0 * lowerLink1Length * lBD));

            // (xCS, yCS) is BD turned 90° counterclockwise, so C is taken on the left of the path
            // from B to D.
            var xCS = -yBD;
            var yCS = xBD;

            // C = B + l1·cos(c2)·BD/lBD + l1·sin(c2)·(BD turned)/lBD. Example: dim 2, both active
            // angles π/2, active links 1 and passive links √2 give B=(0,1), D=(2,1), lBD=2 and
            // c2=π/4, so C=(1,2).
            var x1 = lowerLink1Length * Math.Cos(c2) / lBD;
            var x2 = xBD * x1;
            var y2 = yBD * x1;
            var x3 = lowerLink1Length * Math.Sin(c2) / lBD;
            var y3 = xCS * x3;
            var x4 = yCS * x3;
            var xC = xB + x2 + y3;
            var yC = yB + y2 + x4;

            // NaN marks an unreachable configuration. The solution then holds only B and D, and
            // TrySolve returns false.
            if (double.IsNaN(xC) || double.IsNaN(yC))
            {
                solution = new ForwardPantographSolution(
                    new Length2(xB, yB, LengthUnit.Meters),
                    new Length2(xD, yD, LengthUnit.Meters));
            }
            else
            {
                // Passive angles are measured relative to their active links. In the example, the
                // direction to C is π/4 from B and 3π/4 from D; subtracting π/2 gives −π/4 and
                // π/4.
                var anglePassive1 = Math.Atan2((yC - yB) / lowerLink1Length, (xC - xB) / lowerLink1Length) - a1;
                var anglePassive2 = Math.Atan2((yC - yD) / lowerLink2Length, (xC - xD) / lowerLink2Length) - a2;

                // Results above π are shifted down by 2π; for example, 4 rad becomes about −2.28
                // rad.
                if (anglePassive1 > Math.PI) anglePassive1 = -(2.0 * Math.PI - anglePassive1);
                if (anglePassive2 > Math.PI) anglePassive2 = -(2.0 * Math.PI - anglePassive2);

                solution = new ForwardPantographSolution(
                    new Length2(xC, yC, LengthUnit.Meters),
                    new Length2(xB, yB, LengthUnit.Meters),
                    new Length2(xD, yD, LengthUnit.Meters),
                    new Angle(anglePassive1, AngleUnit.Radians),
                    new Angle(anglePassive2, AngleUnit.Radians));
            }

            return solution.exists;
        }
    }
}
