/*
 * Maps each AngleUnit to a conversion into degrees and to display strings: singular and plural
 * names, a short abbreviation and a notation symbol. Angle uses the degree conversion in its
 * degrees and As members and the notation symbol in its ToString. Every switch falls back to NaN
 * or an empty string for a value outside the four listed units.
 */
using Valvalix.Models.Physical;
using System.Runtime.CompilerServices;

namespace Valvalix
{
    /// <summary>
    /// Boilerplate class to add new extension methods to the <see cref="AngleUnit"/> enum struct.
    /// </summary>
    public static class AngleUnitExtensions
    {
        /// <summary>
        /// Converts a count of the given unit to degrees. For example, 1 radian gives 360 / 2π ≈
        /// 57.2958 and 100 gradians gives 90. The default count of zero yields 0 for every known
        /// unit, and Angle.As calls this with 1 to get the size of one unit in degrees.
        /// </summary>
        public static double GetArclengthInDegrees(this AngleUnit unit, double units = 0)
        {
            switch (unit)
            {
                case AngleUnit.Rotations:
                    return 360.0 * units;
                case AngleUnit.Radians:
                    return 360.0 * units / (2.0 * System.Math.PI);
                case AngleUnit.Degrees:
                    return units;
                case AngleUnit.Gradians:
                    return 360.0 * (units / 400.0);
                // Unknown units give NaN, so any arithmetic built on the result also becomes NaN
                // rather than a plausible number.
                default:
                    return double.NaN;
            }
        }

        public static string ToSingularString(this AngleUnit unit)
        {
            switch (unit)
            {
                case AngleUnit.Rotations:
                    return "Rotation";
                case AngleUnit.Radians:
                    return "Radian";
                case AngleUnit.Degrees:
                    return "Degree";
                case AngleUnit.Gradians:
                    return "Gradian";
                default:
                    return string.Empty;
            }
        }

        public static string ToPluralString(this AngleUnit unit)
        {
            switch (unit)
            {
                case AngleUnit.Rotations:
                    return "Rotations";
                case AngleUnit.Radians:
                    return "Radians";
                case AngleUnit.Degrees:
                    return "Degrees";
                case AngleUnit.Gradians:
                    return "Gradians";
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Chooses the singular name only when the count is exactly 1; 0, 1.5 and -1 all take the
        /// plural form.
        /// </summary>
        public static string ToQtyString(this AngleUnit unit, double units)
        {
            if (units == 1)
                return unit.ToSingularString();
            return unit.ToPluralString();
        }

        public static string ToAbbreviatedString(this AngleUnit unit)
        {
            switch (unit)
            {
                case AngleUnit.Rotations:
                    return "rot";
                case AngleUnit.Radians:
                    return "rad";
                case AngleUnit.Degrees:
                    return "deg";
                case AngleUnit.Gradians:
                    return "grad";
                default:
                    return string.Empty;
            }
        }

        public static string ToNotationString(this AngleUnit unit)
        {
            switch (unit)
            {
                case AngleUnit.Rotations:
                    return "𝜏c";
                case AngleUnit.Radians:
                    return "c";
                case AngleUnit.Degrees:
                    return "°";
                case AngleUnit.Gradians:
                    return "g";
                default:
                    return string.Empty;
            }
        }
    }
}
