/*
 * Stores an angle as a unit plus a numerator and an integer denominator. It converts to degrees
 * through AngleUnitExtensions and implicitly to double or float degrees.
 */
namespace Valvalix.Models.Physical
{
    [System.Serializable]
    public struct Angle
    {
        public const AngleUnit DEFAULT_UNIT = AngleUnit.Degrees;
        /// <summary>
        /// Uses denominator 1 because every conversion divides units by denominator.
        /// </summary>
        public static Angle Zero(AngleUnit unit = AngleUnit.Degrees) => new Angle(unit, 0.0, 1);

        public AngleUnit unit;
        public int denominator;
        public double units;

        public static implicit operator double(Angle arclength) { return arclength.degrees; }

        public static implicit operator float(Angle arclength) { return (float)arclength.degrees; }

        public double degrees => unit.GetArclengthInDegrees(units / denominator);

        public double radians => As(AngleUnit.Radians);

        public Angle(AngleUnit unit, double units, int denominator)
        {
            this.unit = unit;
            this.units = units;
            this.denominator = denominator;
        }

        public Angle(double units, AngleUnit unit = DEFAULT_UNIT) : this (unit, units, 1) { }

        public Angle(double units, int denominator, AngleUnit unit = DEFAULT_UNIT) : this(unit, units, denominator) { }

        public double As(AngleUnit unit)
        {
            // When the unit matches, no conversion is needed.
            if (unit == this.unit)
                return units / denominator;

            // Converts through degrees. For example, 90 degrees as radians is 90 / 57.2958 ≈
            // 1.5708, and 1/4 rotation as degrees is 90 / 1 = 90.
            return this.unit.GetArclengthInDegrees(units / denominator) / unit.GetArclengthInDegrees(1);
        }

        public override string ToString()
        {
            // Prints the stored fraction rather than its value, so new Angle(1, 3) prints 1/3°.
            return denominator == 1
                ? $"{units}{unit.ToNotationString()}"
                : $"{units}/{denominator}{unit.ToNotationString()}";
        }
    }
}
