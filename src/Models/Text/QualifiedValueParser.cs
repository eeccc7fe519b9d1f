/*
 * Base for parsers of a number with an optional sign, an optional pi factor, an optional
 * denominator and a unit word. The regex splits the text into those parts. TryParseMatchGroups
 * turns each part into a value plus a per-part success flag, so callers can accept partial input.
 * The unit part goes to the supplied unit parser, and implicitUnit is exposed alongside it.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Collections.Generic;

namespace Valvalix.Models.Text
{
    public abstract class QualifiedValueParser<TValue, TUnit> : TextParser<TValue>
    {
        protected readonly Dictionary<string, double> m_Signs;
        protected readonly Dictionary<string, double> m_Constants;

        public IParser<string, TUnit> unitParser { get; }
        public TUnit implicitUnit { get; }
        public Regex pattern { get; }

        protected QualifiedValueParser(IParser<string, TUnit> unitParser, TUnit implicitUnit)
        {
            this.unitParser = unitParser;
            this.implicitUnit = implicitUnit;

            m_Signs = new Dictionary<string, double>();
            m_Constants = new Dictionary<string, double>();

            m_Signs.Add("", 1.0);
            m_Signs.Add("+", 1.0);
            m_Signs.Add("-", -1.0);

            m_Constants.Add("pi", Math.PI);

            // The groups are 1 sign, 2 number, 3 pi, 4 denominator and 5 unit. Every part is
            // optional, so the pattern matches at the start of any string, possibly matching
            // nothing. Example: "-2pi/3 rad" gives "-", "2", "pi", "3" and "rad".
            pattern = new Regex(@"([-+])?\s*([0-9]+\.[0-9]+|[0-9]+\.|\.[0-9]+|[0-9]+)?([Pp][Ii])?(?:(?:\s+1|\s+)?/(\s*[1-9][0-9]*)|\s*)(?:\s*)?(\S+)?");
        }
        
        public (bool success, bool any, bool units, bool fraction, bool unit) TryParse(string text, out double units, out int denominator, out TUnit unit, out double constant)
        {
            var match = pattern.Match(text);
            return TryParseMatchGroups(match, out units, out denominator, out unit, out constant);
        }

        public (bool success, bool any, bool units, bool fraction, bool unit) TryParseMatchGroups(Match match, out double units, out int denominator, out TUnit unit, out double constant)
        {
            if (match.Success)
            {
                // The sign dictionary covers an absent sign, "+" and "-", which are all the values
                // group 1 can hold.
                var unitsSignedSuccess = m_Signs.TryGetValue(match.Groups[1].Value, out double unitsSign);
                
                var unitsSuccess = double.TryParse(match.Groups[2].Value, NumberStyles.Number, CultureInfo.InvariantCulture, out units);

                // pi either scales the number or stands alone as the number: "pi" gives π and
                // "2pi" gives 2π, so the example reaches −2π once the sign is applied.
                var constantSuccess = m_Constants.TryGetValue(match.Groups[3].Value.ToLowerInvariant(), out constant);
                if (constantSuccess)
                {
                    if (unitsSuccess)
                    {
                        units *= constant;
                    }
                    else
                    {
                        unitsSuccess = true;
                        units = constant;
                    }
                }

                if(unitsSignedSuccess && (unitsSuccess || constantSuccess))
                {
                    units *= unitsSign;
                }

                // Overall success needs the number, the denominator and the unit together. For "2
                // m" there is no denominator, so the result has success false, any true and
                // fraction false.
                var fractionSuccess = int.TryParse(match.Groups[4].Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out denominator);

                var unitSuccess = unitParser.TryParse(match.Groups[5].Value, out unit);

                return (unitsSuccess && fractionSuccess && unitSuccess, unitsSuccess || fractionSuccess || unitSuccess, unitsSuccess, fractionSuccess, unitSuccess);
            }
            else
            {
                unit = default(TUnit);
                denominator = default(int);
                units = default(double);
                constant = double.NaN;
                return (false, false, false, false, false);
            }
        }
    }
}
