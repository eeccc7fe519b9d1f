/*
 * Parses lengths, angles, three-part lengths and quaternions from text, then checks the converted
 * values. It covers unitless numbers, fractions, list counts, and re-parsing with the same parser.
 */
using System;
using Valvalix.Models.Physical;
using Valvalix.Models.Text;
using Xunit;

namespace Valvalix.Tests.Models
{
    public class QuantityParsingTests
    {
        /// <summary>
        /// Static parsers keep only their last output, so ParseLength reads output immediately
        /// after its own TryParse.
        /// </summary>
        static readonly LengthParser s_Length = new LengthParser(new LengthUnitParser(), LengthUnit.Meters);
        static readonly AngleParser s_Angle = new AngleParser(new AngleUnitParser(), AngleUnit.Degrees);

        static Length ParseLength(string text)
        {
            Assert.True(s_Length.TryParse(text), text);
            return s_Length.output;
        }

        [Fact]
        public void QuantitiesAreParsedAndConverted()
        {
            // 3/4 in is 0.75 × 0.0254 = 0.01905 m.
            Assert.Equal(0.01905, ParseLength("3/4 in").meters, 6);
            Assert.Equal(200, ParseLength("20 cm").As(LengthUnit.Millimeters), 6);
            // With no unit, the parser's default unit of meters is used.
            Assert.Equal(2, ParseLength("2").meters, 6);
            // 1440 twips equal 1 in, which is 0.0254 m.
            Assert.Equal(0.0254, ParseLength("1440 twips").meters, 6);

            Assert.True(s_Angle.TryParse("pi/2 rad"));
            Assert.Equal(Math.PI / 2, s_Angle.output.radians, 6);
            Assert.Equal(90, s_Angle.output.degrees, 6);

            // Each of the comma-separated parts carries its own unit.
            var length3 = new Length3Parser(s_Length, ',');
            Assert.True(length3.TryParse("1 cm, 2 mm, 3/4 in"));
            Assert.Equal(0.01, length3.output.x.meters, 6);
            Assert.Equal(0.002, length3.output.y.meters, 6);
            Assert.Equal(0.01905, length3.output.z.meters, 6);

            // Without a unit, a number is in the unit asked for.
            Assert.Equal(0.75, s_Angle.ParseMatchGroupsAsArclengthInUnit(s_Angle.pattern.Match("3/4"), AngleUnit.Radians), 6);
            Assert.Equal(0.75, s_Length.ParseMatchGroupsAsLengthInUnit(s_Length.pattern.Match("3/4"), LengthUnit.Millimeters), 6);
            Assert.Equal("grad", AngleUnit.Gradians.ToAbbreviatedString());

            // Offset scales apply their offset once, whatever the count.
            Assert.Equal(-271.15, TemperatureUnit.Kelvin.GetDegreesCelcius(1, 2), 6);
            // 212 °F gives (212 − 32) × 5/9 = 100 °C, just as 2 K gives 2 − 273.15 = −271.15 °C
            // above.
            Assert.Equal(100, TemperatureUnit.Fahrenheit.GetDegreesCelcius(1, 212), 6);
        }

        [Fact]
        public void AReusedListHoldsOnlyTheLatestParse()
        {
            // The parts are separated by ";" and read in x, y, z, w order; "0;1;0;0" sets only y.
            var quaternion = new QuaternionParser(new DoubleParser(), ';');

            Assert.True(quaternion.TryParse("1;0;0;0"));
            Assert.True(quaternion.TryParse("0;1;0;0"));

            Assert.Equal((0d, 1d, 0d, 0d), (quaternion.output.x, quaternion.output.y, quaternion.output.z, quaternion.output.w));
        }

        [Fact]
        public void ListsOutsideTheirCountAreRejected()
        {
            // Four parts and one part are both rejected, because a three-part length needs exactly
            // three.
            Assert.False(new Length3Parser(s_Length, ',').TryParse("1 cm, 2 mm, 3 m, 4 m"));
            Assert.False(new Length3Parser(s_Length, ',').TryParse("1 cm"));
        }
    }
}
