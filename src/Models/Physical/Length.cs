/*
 * Stores a length as a unit plus a numerator and an integer denominator. It converts to meters
 * through GetLengthInMeters and implicitly to double or float meters.
 */
namespace Valvalix.Models.Physical
{
    [System.Serializable]
    public struct Length
    {
        public const LengthUnit DEFAULT_UNIT = LengthUnit.Meters;
        public static Length Zero(LengthUnit unit = LengthUnit.Meters) => new Length(unit, 0.0);

        public LengthUnit unit;
        public double units;
        public int denominator;

        public static implicit operator double(Length length) { return length.meters; }

        public static implicit operator float(Length length) { return (float)length.meters; }

        public double meters => unit.GetLengthInMeters(denominator, units);

        public Length(LengthUnit unit, double units, int denominator)
        {
            this.unit = unit;
            this.units = units;
            this.denominator = denominator;
        }

        public Length(LengthUnit unit, double units) : this(unit, units, 1) { }

        public Length(double units, LengthUnit unit = DEFAULT_UNIT) : this(unit, units, 1) { }

        public Length(double units, int denominator, LengthUnit unit = DEFAULT_UNIT) : this(unit, units, denominator) { }

        /// <summary>
        /// Divides the meter value by the size of one target unit in meters, so the result counts
        /// target units.
        /// </summary>
        public double As(LengthUnit unit) => meters / unit.GetLengthInMeters(1);

        /// <summary>
        /// Returns a new Length in the target unit with denominator 1, so the fractional form is
        /// not kept.
        /// </summary>
        public Length In(LengthUnit unit) => new Length(As(unit), unit);

        public override string ToString()
        {
            return denominator == 1
                ? $"{units}{unit.ToNotationString()}"
                : $"{units}/{denominator}{unit.ToNotationString()}";
        }
    }
}
