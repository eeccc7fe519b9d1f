/*
 * Converts TemperatureUnit values to degrees Celcius and to display strings. GetDegreesCelcius
 * first divides the count by the denominator and then applies the unit's offset and scale, and the
 * one-argument form passes a count of 1. The string switches give None as a dash and unknown
 * values as the empty string, and ToQtyString chooses the singular only for a count of exactly 1.
 */
using Valvalix.Models.Physical;

namespace Valvalix
{
    public static class TemperatureUnitExtensions
    {
        /// <summary>
        /// Celcius scales by the denominator. Kelvin and Fahrenheit subtract their offset after
        /// dividing, so the value is not proportional: Kelvin with denominator 1 gives 1 - 273.15 =
        /// -272.15.
        /// </summary>
        public static double GetDegreesCelcius(this TemperatureUnit unit, int denominator = 1)
            => unit.GetDegreesCelcius(denominator, 1);

        /// <summary>
        /// The count of units over the denominator in degrees Celcius: the Kelvin and Fahrenheit
        /// offsets are applied once, so 2 Kelvin gives 2 - 273.15 = -271.15.
        /// </summary>
        public static double GetDegreesCelcius(this TemperatureUnit unit, int denominator, double units)
        {
            // Division comes before the offset, so 212 Fahrenheit with denominator 2 is read as
            // 106 F, which is (106 - 32) * 5 / 9, about 41.11 C, and not half of 100 C.
            switch (unit)
            {
                case TemperatureUnit.Kelvin:
                    return units / denominator - 273.15;
                case TemperatureUnit.Fahrenheit:
                    // 1 degree Fahrenheit gives (1 - 32) * 5 / 9, about -17.22.
                    return (units / denominator - 32.0) * 5.0 / 9.0;
                case TemperatureUnit.Celcius:
                    return units / denominator;
                // None and unknown units give NaN, so any arithmetic built on them also yields
                // NaN.
                default:
                    return double.NaN;
            }
        }

        public static string ToSingularString(this TemperatureUnit unit)
        {
            switch (unit)
            {
                case TemperatureUnit.None:
                    return "-";
                case TemperatureUnit.Kelvin:
                    // Kelvin has the same name singular and plural.
                    return "Kelvin";
                case TemperatureUnit.Fahrenheit:
                    // The Celsius and Fahrenheit names start with a lower-case "degree", while
                    // Kelvin is capitalized.
                    return "degree Fahrenheit";
                case TemperatureUnit.Celcius:
                    return "degree Celcius";
                default:
                    return string.Empty;
            }
        }

        public static string ToPluralString(this TemperatureUnit unit)
        {
            switch (unit)
            {
                case TemperatureUnit.None:
                    return "-";
                case TemperatureUnit.Kelvin:
                    return "Kelvin";
                case TemperatureUnit.Fahrenheit:
                    return "degrees Fahrenheit";
                case TemperatureUnit.Celcius:
                    return "degrees Celcius";
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// For Kelvin the count makes no difference, because both forms are "Kelvin".
        /// </summary>
        public static string ToQtyString(this TemperatureUnit unit, double units)
        {
            if (units == 1)
                return unit.ToSingularString();
            return unit.ToPluralString();
        }

        public static string ToAbbreviatedString(this TemperatureUnit unit)
        {
            switch (unit)
            {
                case TemperatureUnit.None:
                    return "-";
                case TemperatureUnit.Kelvin:
                    return "K";
                case TemperatureUnit.Fahrenheit:
                    // The abbreviated form spells out "deg", while ToNotationString uses the
                    // degree sign for the same unit.
                    return "deg F";
                case TemperatureUnit.Celcius:
                    return "deg C";
                default:
                    return string.Empty;
            }
        }

        public static string ToNotationString(this TemperatureUnit unit)
        {
            switch (unit)
            {
                case TemperatureUnit.None:
                    return "-";
                case TemperatureUnit.Kelvin:
                    return "K";
                case TemperatureUnit.Fahrenheit:
                    return "°F";
                case TemperatureUnit.Celcius:
                    return "°C";
                default:
                    return string.Empty;
            }
        }
    }
}
