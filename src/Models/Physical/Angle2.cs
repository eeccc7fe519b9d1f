/*
 * Pairs two Angle values that can be reached by field or by index, with 0 for x and 1 for y.
 * ToString joins the two Angle strings with a comma and a space.
 */
using System;

namespace Valvalix.Models.Physical
{
    [System.Serializable]
    public struct Angle2
    {
        /// <summary>
        /// Both components share the given unit and start with denominator 1 through Angle.Zero.
        /// </summary>
        public static Angle2 Zero(AngleUnit unit = AngleUnit.Degrees) => new Angle2(Angle.Zero(unit), Angle.Zero(unit));

        public Angle x;
        public Angle y;

        public Angle this[int index]
        {
            get
            {
                switch (index)
                {
                    case 0: return x;
                    case 1: return y;
                    // Any index other than 0 or 1 throws ArgumentOutOfRangeException, in both the
                    // getter and the setter.
                    default: throw new ArgumentOutOfRangeException();
                }
            }

            set
            {
                switch (index)
                {
                    case 0: x = value; break;
                    case 1: y = value; break;
                    default: throw new ArgumentOutOfRangeException();
                }
            }
        }

        public Angle2(Angle x, Angle y)
        {
            this.x = x;
            this.y = y;
        }

        public override string ToString() => $"{x}, {y}";
    }
}
