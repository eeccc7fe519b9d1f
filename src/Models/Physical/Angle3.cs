/*
 * Groups three Angle values that can be reached by field or by index, with 0, 1 and 2 for x, y and
 * z. ToString joins the three Angle strings with commas.
 */
using System;

namespace Valvalix.Models.Physical
{
    [System.Serializable]
    public struct Angle3
    {
        /// <summary>
        /// All three components share the given unit and have denominator 1.
        /// </summary>
        public static Angle3 Zero(AngleUnit unit = AngleUnit.Degrees) => new Angle3(Angle.Zero(unit), Angle.Zero(unit), Angle.Zero(unit));

        public Angle x;
        public Angle y;
        public Angle z;

        public Angle this[int index]
        {
            get
            {
                switch (index)
                {
                    case 0: return x;
                    case 1: return y;
                    case 2: return z;
                    // Indices outside 0 to 2 throw ArgumentOutOfRangeException from both
                    // accessors.
                    default: throw new ArgumentOutOfRangeException();
                }
            }

            set
            {
                switch (index)
                {
                    case 0: x = value; break;
                    case 1: y = value; break;
                    case 2: z = value; break;
                    default: throw new ArgumentOutOfRangeException();
                }
            }
        }

        public Angle3(Angle x, Angle y, Angle z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public override string ToString() => $"{x}, {y}, {z}";
    }
}
