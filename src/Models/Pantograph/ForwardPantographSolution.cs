/*
 * Result of a forward pantograph solve: the positions of the end effector and both passive joints,
 * plus the two passive joint angles. The exists flag tells whether the linkage closed.
 */
using System;
using Valvalix.Models.Physical;

namespace Valvalix.Models.Pantograph
{
    [Serializable]
    public struct ForwardPantographSolution
    {
        public readonly bool exists;
        public readonly Length2 endEffectorPosition;
        public readonly Length2 passiveJoint1Position;
        public readonly Length2 passiveJoint2Position;
        public readonly Angle passiveJoint1Angle;
        public readonly Angle passiveJoint2Angle;

        /// <summary>
        /// No-solution form: only the passive joint positions are known, while the end effector and
        /// the angles stay default and exists is false.
        /// </summary>
        public ForwardPantographSolution(Length2 passiveJoint1Position, Length2 passiveJoint2Position)
        {
            this.passiveJoint1Position = passiveJoint1Position;
            this.passiveJoint2Position = passiveJoint2Position;
            endEffectorPosition = default(Length2);
            passiveJoint1Angle = default(Angle);
            passiveJoint2Angle = default(Angle);

            exists = false;
        }

        /// <summary>
        /// Full-solution form, which sets exists to true.
        /// </summary>
        public ForwardPantographSolution(Length2 endEffectorPosition, Length2 passiveJoint1Position, Length2 passiveJoint2Position, Angle passiveJoint1Angle, Angle passiveJoint2Angle)
        {
            this.endEffectorPosition = endEffectorPosition;
            this.passiveJoint1Position = passiveJoint1Position;
            this.passiveJoint2Position = passiveJoint2Position;
            this.passiveJoint1Angle = passiveJoint1Angle;
            this.passiveJoint2Angle = passiveJoint2Angle;

            exists = true;
        }
    }
}
