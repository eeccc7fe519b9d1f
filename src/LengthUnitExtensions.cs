/*
 * Converts LengthUnit values to meters and to display strings. GetLengthInMeters gives the size of
 * one unit divided by an integer denominator. Metric and nautical units are fixed constants, and
 * most imperial units are built by a recursive call on the Inches or Feet case with the same
 * denominator. The three-argument overload multiplies that size by a count. The string methods
 * each map a unit to one display form through a switch, and ToQtyString chooses between the
 * singular and plural forms from a count. None of the methods share state, so they can be called
 * in any order.
 */
using Valvalix.Models.Physical;
using System.Runtime.CompilerServices;

namespace Valvalix
{
    /// <summary>
    /// Boilerplate class to add new extension methods to the <see cref="LengthUnit"/> enum struct.
    /// </summary>
    public static class LengthUnitExtensions
    {
        /// <summary>
        /// Returns the meters in one unit divided by the denominator, so denominator 16 on inches
        /// gives 0.0254 / 16 = 0.0015875 m. A denominator of zero is not guarded; the floating
        /// division gives infinity.
        /// </summary>
        public static double GetLengthInMeters(this LengthUnit unit, int denominator = 1)
        {
            // Every constant is a double, so the int denominator is promoted and the division is
            // floating point: Millimeters with denominator 3 gives about 0.000333 m, not zero. A
            // negative denominator flips the sign of the result.
            switch (unit)
            {
                // One millionth of a meter, so denominator 4 gives 0.00000025 m.
                case LengthUnit.Micrometers:
                    return 0.000001 / denominator;
                case LengthUnit.Millimeters:
                    return 0.001 / denominator;
                case LengthUnit.Centimeters:
                    return 0.01 / denominator;
                // Meters gives just the reciprocal of the denominator, so denominator 8 gives
                // 0.125.
                case LengthUnit.Meters:
                    return 1.0 / denominator;
                case LengthUnit.Twentieths:
                    // Most imperial units are derived from the inch or foot with the same
                    // denominator passed down, so the fraction applies once at the base and the
                    // ratio multiplies it. Example: one twentieth of a point is 0.0254 / 1440,
                    // about 0.0000176 m.
                    return GetLengthInMeters(LengthUnit.Inches, denominator) / 1440.0;
                // Seventy-two points to the inch gives 0.0254 / 72, about 0.000353 m, with
                // denominator 1.
                case LengthUnit.Points:
                    return GetLengthInMeters(LengthUnit.Inches, denominator) / 72.0;
                // Six picas to the inch gives about 0.004233 m.
                case LengthUnit.Picas:
                    return GetLengthInMeters(LengthUnit.Inches, denominator) / 6.0;
                // A third of an inch, about 0.008467 m.
                case LengthUnit.Barleycorns:
                    return GetLengthInMeters(LengthUnit.Inches, denominator) / 3.0;
                case LengthUnit.Digits:
                    // Three quarters of an inch, 0.01905 m.
                    return GetLengthInMeters(LengthUnit.Inches, denominator) * 3.0 / 4.0;
                // The inch is the base for the Twentieths, Points, Picas, Barleycorns, Digits,
                // Nails, Palms, Shatments, Spans, Cubits, Paces, Steps and Ropes cases, so
                // changing this constant moves all of them.
                case LengthUnit.Inches:
                    return 0.0254 / denominator;
                case LengthUnit.Nails:
                    // Nine quarters of an inch, 0.05715 m.
                    return GetLengthInMeters(LengthUnit.Inches, denominator) * 9.0 / 4.0;
                // Three inches, 0.0762 m.
                case LengthUnit.Palms:
                    return GetLengthInMeters(LengthUnit.Inches, denominator) * 3.0;
                // Six inches, 0.1524 m.
                case LengthUnit.Shatments:
                    return GetLengthInMeters(LengthUnit.Inches, denominator) * 6.0;
                case LengthUnit.Links:
                    // A link is a hundredth of a 66 foot chain, 0.66 ft or 0.201168 m.
                    return GetLengthInMeters(LengthUnit.Feet, denominator) * 66.0 / 100.0;
                // Nine inches, 0.2286 m.
                case LengthUnit.Spans:
                    return GetLengthInMeters(LengthUnit.Inches, denominator) * 9.0;
                // The foot is its own constant and is not computed from the inch, even though
                // 0.3048 equals 12 * 0.0254. Links, Yards, Rods, Chains, Furlongs, Miles and
                // Leagues follow this value, so an edit to one base does not carry over to the
                // other.
                case LengthUnit.Feet:
                    return 0.3048 / denominator;
                // Eighteen inches, 0.4572 m.
                case LengthUnit.Cubits:
                    return GetLengthInMeters(LengthUnit.Inches, denominator) * 18.0;
                // Thirty inches, 0.762 m.
                case LengthUnit.Paces:
                    return GetLengthInMeters(LengthUnit.Inches, denominator) * 30.0;
                case LengthUnit.Yards:
                    // Three feet, 0.9144 m.
                    return GetLengthInMeters(LengthUnit.Feet, denominator) * 3.0;
                // Sixty inches, 1.524 m.
                case LengthUnit.Steps:
                    return GetLengthInMeters(LengthUnit.Inches, denominator) * 60.0;
                // One hundred and twenty inches, 3.048 m.
                case LengthUnit.Ropes:
                    return GetLengthInMeters(LengthUnit.Inches, denominator) * 120.0;
                case LengthUnit.Rods:
                    // A rod is a quarter of a 66 foot chain, 16.5 ft or 5.0292 m.
                    return GetLengthInMeters(LengthUnit.Feet, denominator) * 66.0 / 4.0;
                // Sixty-six feet, 20.1168 m.
                case LengthUnit.Chains:
                    return GetLengthInMeters(LengthUnit.Feet, denominator) * 66.0;
                // Ten chains, 660 feet, 201.168 m.
                case LengthUnit.Furlongs:
                    return GetLengthInMeters(LengthUnit.Feet, denominator) * 660.0;
                case LengthUnit.Miles:
                    // 5280 feet gives 1609.344 m.
                    return GetLengthInMeters(LengthUnit.Feet, denominator) * 5280.0;
                case LengthUnit.Leagues:
                    // Three miles, 15840 feet.
                    return GetLengthInMeters(LengthUnit.Feet, denominator) * 15840.0;
                case LengthUnit.Fathoms:
                    // These three are fixed metric values and do not go through the foot or inch,
                    // so changing the foot leaves them untouched.
                    return 1.852 / denominator;
                // A tenth of the nautical mile constant below.
                case LengthUnit.Cables:
                    return 185.2 / denominator;
                // Fixed at 1852 m, so denominator 2 gives 926 m.
                case LengthUnit.NauticalMiles:
                    return 1852.0 / denominator;
                default:
                    // None and unknown units give NaN, so a length in None has NaN meters.
                    return double.NaN;
            }
        }

        /// <summary>
        /// Scales the per-unit size by the count. Example: Inches, denominator 2, 3 units gives 3 *
        /// 0.0127 = 0.0381 m.
        /// </summary>
        public static double GetLengthInMeters(this LengthUnit unit, int denominator, double units)
            => units * unit.GetLengthInMeters(denominator);

        /// <summary>
        /// ToQtyString uses this form when the count is exactly 1.
        /// </summary>
        public static string ToSingularString(this LengthUnit unit)
        {
            switch (unit)
            {
                // None reads as a dash in every display form rather than the empty string used for
                // unknown values.
                case LengthUnit.None:
                    return "-";
                case LengthUnit.Micrometers:
                    return "Micrometer";
                case LengthUnit.Millimeters:
                    return "Millimeter";
                case LengthUnit.Centimeters:
                    return "Centimeter";
                case LengthUnit.Meters:
                    return "Meter";
                case LengthUnit.Twentieths:
                    return "Twentieth";
                case LengthUnit.Points:
                    return "Point";
                case LengthUnit.Picas:
                    return "Pica";
                case LengthUnit.Barleycorns:
                    return "Barleycorn";
                case LengthUnit.Digits:
                    return "Digit";
                case LengthUnit.Inches:
                    return "Inch";
                case LengthUnit.Nails:
                    return "Nail";
                case LengthUnit.Palms:
                    return "Palm";
                case LengthUnit.Shatments:
                    return "Shatment";
                case LengthUnit.Links:
                    return "Link";
                case LengthUnit.Spans:
                    return "Span";
                // Feet and Inches are the irregular cases, whose singular is not the plural with
                // the trailing s removed.
                case LengthUnit.Feet:
                    return "Foot";
                case LengthUnit.Cubits:
                    return "Cubit";
                case LengthUnit.Paces:
                    return "Pace";
                case LengthUnit.Yards:
                    return "Yard";
                case LengthUnit.Steps:
                    return "Step";
                case LengthUnit.Ropes:
                    return "Rope";
                case LengthUnit.Rods:
                    return "Rod";
                case LengthUnit.Chains:
                    return "Chain";
                case LengthUnit.Furlongs:
                    return "Furlong";
                case LengthUnit.Miles:
                    return "Mile";
                case LengthUnit.Leagues:
                    return "League";
                case LengthUnit.Fathoms:
                    return "Fathom";
                case LengthUnit.Cables:
                    return "Cable";
                case LengthUnit.NauticalMiles:
                    // Written as two words with a space, unlike the member name.
                    return "Nautical Mile";
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Covers the same cases as ToSingularString. Each plural equals the enum member name,
        /// except NauticalMiles, which gains a space.
        /// </summary>
        public static string ToPluralString(this LengthUnit unit)
        {
            switch (unit)
            {
                case LengthUnit.None:
                    return "-";
                case LengthUnit.Micrometers:
                    return "Micrometers";
                case LengthUnit.Millimeters:
                    return "Millimeters";
                case LengthUnit.Centimeters:
                    return "Centimeters";
                case LengthUnit.Meters:
                    return "Meters";
                case LengthUnit.Twentieths:
                    return "Twentieths";
                case LengthUnit.Points:
                    return "Points";
                case LengthUnit.Picas:
                    return "Picas";
                case LengthUnit.Barleycorns:
                    return "Barleycorns";
                case LengthUnit.Digits:
                    return "Digits";
                case LengthUnit.Inches:
                    return "Inches";
                case LengthUnit.Nails:
                    return "Nails";
                case LengthUnit.Palms:
                    return "Palms";
                case LengthUnit.Shatments:
                    return "Shatments";
                case LengthUnit.Links:
                    return "Links";
                case LengthUnit.Spans:
                    return "Spans";
                case LengthUnit.Feet:
                    return "Feet";
                case LengthUnit.Cubits:
                    return "Cubits";
                case LengthUnit.Paces:
                    return "Paces";
                case LengthUnit.Yards:
                    return "Yards";
                case LengthUnit.Steps:
                    return "Steps";
                case LengthUnit.Ropes:
                    return "Ropes";
                case LengthUnit.Rods:
                    return "Rods";
                case LengthUnit.Chains:
                    return "Chains";
                case LengthUnit.Furlongs:
                    return "Furlongs";
                case LengthUnit.Miles:
                    return "Miles";
                case LengthUnit.Leagues:
                    return "Leagues";
                case LengthUnit.Fathoms:
                    return "Fathoms";
                case LengthUnit.Cables:
                    return "Cables";
                case LengthUnit.NauticalMiles:
                    return "Nautical Miles";
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Only exactly 1 takes the singular name; every other value, including 0, takes the
        /// plural.
        /// </summary>
        public static string ToQtyString(this LengthUnit unit, double units)
        {
            // The test is exact double equality, so a count summed from ten additions of 0.1,
            // which is 0.9999999999999999, takes the plural.
            if (units == 1)
                return unit.ToSingularString();
            // NaN also fails the equality test and so takes the plural; None gives the dash either
            // way.
            return unit.ToPluralString();
        }

        /// <summary>
        /// Nails, Palms, Shatments and Spans have no abbreviation here and fall to the empty
        /// string.
        /// </summary>
        public static string ToAbbreviatedString(this LengthUnit unit)
        {
            switch (unit)
            {
                case LengthUnit.None:
                    return "-";
                case LengthUnit.Micrometers:
                    // The micro sign is a non-ASCII character, so any output path must use an
                    // encoding that carries it.
                    return "µm";
                case LengthUnit.Millimeters:
                    return "mm";
                case LengthUnit.Centimeters:
                    return "cm";
                case LengthUnit.Meters:
                    return "m";
                case LengthUnit.Twentieths:
                    // The abbreviation does not follow the unit name.
                    return "twip";
                case LengthUnit.Points:
                    return "pt";
                case LengthUnit.Picas:
                    return "pc";
                case LengthUnit.Barleycorns:
                    // This is the only abbreviation here that starts with a capital letter.
                    return "Bc";
                case LengthUnit.Digits:
                    return "dg";
                case LengthUnit.Inches:
                    return "in";
                case LengthUnit.Links:
                    return "li";
                case LengthUnit.Feet:
                    return "ft";
                case LengthUnit.Cubits:
                    return "cb";
                case LengthUnit.Paces:
                    return "pa";
                case LengthUnit.Yards:
                    return "yd";
                case LengthUnit.Steps:
                    return "st";
                case LengthUnit.Ropes:
                    return "rp";
                case LengthUnit.Rods:
                    return "rd";
                case LengthUnit.Chains:
                    return "ch";
                case LengthUnit.Furlongs:
                    return "fur";
                case LengthUnit.Miles:
                    return "mi";
                case LengthUnit.Leagues:
                    return "lg";
                case LengthUnit.Fathoms:
                    return "ftm";
                case LengthUnit.Cables:
                    return "cbl";
                case LengthUnit.NauticalMiles:
                    return "nmi";
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Inches and feet use the quote and apostrophe marks; the other units fall back to their
        /// abbreviations.
        /// </summary>
        public static string ToNotationString(this LengthUnit unit)
        {
            // The strings are written out again instead of calling ToAbbreviatedString, so any
            // change to an abbreviation has to be made in both switches.
            switch (unit)
            {
                case LengthUnit.None:
                    return "-";
                case LengthUnit.Micrometers:
                    return "µm";
                case LengthUnit.Millimeters:
                    return "mm";
                case LengthUnit.Centimeters:
                    return "cm";
                case LengthUnit.Meters:
                    return "m";
                case LengthUnit.Twentieths:
                    return "twip";
                case LengthUnit.Points:
                    return "pt";
                case LengthUnit.Picas:
                    return "pc";
                case LengthUnit.Barleycorns:
                    return "Bc";
                case LengthUnit.Digits:
                    return "dg";
                case LengthUnit.Inches:
                    // The escape yields a single double-quote character.
                    return "\"";
                case LengthUnit.Links:
                    return "li";
                case LengthUnit.Feet:
                    // The result is a plain apostrophe; the escape is optional inside a string
                    // literal.
                    return "\'";
                case LengthUnit.Cubits:
                    return "cb";
                case LengthUnit.Paces:
                    return "pa";
                case LengthUnit.Yards:
                    return "yd";
                case LengthUnit.Steps:
                    return "st";
                case LengthUnit.Ropes:
                    return "rp";
                case LengthUnit.Rods:
                    return "rd";
                case LengthUnit.Chains:
                    return "ch";
                case LengthUnit.Furlongs:
                    return "fur";
                case LengthUnit.Miles:
                    return "mi";
                case LengthUnit.Leagues:
                    return "lg";
                case LengthUnit.Fathoms:
                    return "ftm";
                case LengthUnit.Cables:
                    return "cbl";
                case LengthUnit.NauticalMiles:
                    return "nmi";
                default:
                    // Nails, Palms, Shatments, Spans and unknown values all end here with the
                    // empty string.
                    return string.Empty;
            }
        }
    }
}
