/*
 * Parses text into angles, lengths, booleans, doubles, integers and two- or three-component
 * lengths, and holds the unit-name tables the angle and length parsers use. AngleParser and
 * LengthParser run their base's regex pattern through TryParseMatchGroups. They then build a value
 * from the groups that matched, falling back to the implicit unit, a value of zero and a numerator
 * of 1. The vector parsers wrap an element parser in a ListParser and copy its elements into a
 * zeroed vector. Each TryParse begins with Clear and stores its result in m_Output.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Valvalix.Models.Physical;

namespace Valvalix.Models.Text
{
	/// <summary>
	/// Reads one angle using the base's pattern and unit lookup. It adds a rule that can switch the
	/// fallback unit to Radians.
	/// </summary>
	public class AngleParser : QualifiedValueParser<Angle, AngleUnit>
	{
		/// <summary>
		/// TryParse uses implicitUnit when the text names no unit, unless the Math.PI rule picks
		/// Radians instead.
		/// </summary>
		public AngleParser(AngleUnitParser unitParser, AngleUnit implicitUnit)
			: base(unitParser, implicitUnit)
		{}


		public override bool TryParse(string input)
		{
			Clear();
			Match match = pattern.Match(input);
			(_, _, bool hasValue, bool hasNumerator, bool hasUnit) = TryParseMatchGroups(match, out double value, out int numerator, out AngleUnit units, out double unitLength);
			// When unitLength equals Math.PI exactly, the fallback unit becomes Radians instead of
			// implicitUnit. A unit found in the text still takes precedence on the next line.
			AngleUnit unit = unitLength == Math.PI ? AngleUnit.Radians : implicitUnit;
			// Missing groups fall back to 0.0 for the value and 1 for the numerator. So text with
			// no number still leaves a zero angle in m_Output while the call returns false. For
			// text holding 45 with no unit and no numerator, the result is Angle(implicitUnit, 45,
			// 1) and the call returns true.
			m_Output = new Angle(hasUnit ? units : unit, hasValue ? value : 0.0, hasNumerator ? numerator : 1);
			return hasValue;
		}


		/// <summary>
		/// Neither calls Clear nor touches m_Output. It passes the raw outputs of
		/// TryParseMatchGroups straight to Angle with no fallbacks, and reports success only when
		/// both a value and a unit were found.
		/// </summary>
		public bool TryParseExplicit(string text, out Angle angle)
		{
			Match match = pattern.Match(text);
			(_, _, bool hasValue, bool hasNumerator, bool hasUnit) = TryParseMatchGroups(match, out double value, out int numerator, out AngleUnit units, out double unitLength);
			angle = new Angle(units, value, numerator);
			return hasValue && hasUnit;
		}


		/// <summary>
		/// Given a regex Match with groupings matching this patterns named "value", "numerator"/
		/// "denominator", and "unit"; parse out arclength, convert it to whatever unit it's in (defaulting
		/// to the given unit if unspecified), and then convert it to the target unit.
		/// </summary>
		public double ParseMatchGroupsAsArclengthInUnit(Match match, AngleUnit unit)
		{
			// Only value, divisor and qUnit are read here; qn is not used.
			TryParseMatchGroups(match, out double value, out int divisor, out AngleUnit qUnit, out double qn);
			// The default AngleUnit value stands for no parsed unit. Only then is the number
			// interpreted in the target unit, so it is returned as it is.
			if (qUnit == default(AngleUnit))
				return value / divisor;
            else
            {
				// The amount is turned into degrees by asking qUnit for the arclength of 1/divisor
				// of itself, then divided by the degrees in one target unit. For value 3 and
				// divisor 2, the result is 3 × qUnit.GetArclengthInDegrees(0.5) ÷
				// unit.GetArclengthInDegrees(1.0).
				value *= qUnit.GetArclengthInDegrees(1.0 / divisor);
				value /= unit.GetArclengthInDegrees(1.0);
				return value;
            }
		}
	}


	public class AngleUnitParser : UnitParser<AngleUnit>
	{
		/// <summary>
		/// Maps c, r, rad and radian(s) to Radians, and the degree sign, d, deg and degree(s) to
		/// Degrees. LengthUnitParser maps c and r to Chains and Rods, so the meaning of those
		/// letters depends on which unit parser a value parser was given.
		/// </summary>
		public AngleUnitParser()
		{
			m_Lookup.Add("c", AngleUnit.Radians);
			m_Lookup.Add("r", AngleUnit.Radians);
			m_Lookup.Add("rad", AngleUnit.Radians);
			m_Lookup.Add("radian", AngleUnit.Radians);
			m_Lookup.Add("radians", AngleUnit.Radians);
			m_Lookup.Add("°", AngleUnit.Degrees);
			m_Lookup.Add("d", AngleUnit.Degrees);
			m_Lookup.Add("deg", AngleUnit.Degrees);
			m_Lookup.Add("degree", AngleUnit.Degrees);
			m_Lookup.Add("degrees", AngleUnit.Degrees);
		}
	}


	public class BooleanParser : TextParser<bool>
	{
		public override bool TryParse(string value)
		{
			Clear();
			// bool.TryParse accepts True or False in any letter case, with surrounding whitespace
			// allowed. On failure it writes false into m_Output.
			return bool.TryParse(value, out m_Output);
		}
	}


	public class DoubleParser : TextParser<double>
	{
		public override bool TryParse(string value)
		{
			Clear();
			// double.TryParse in this form uses the current culture, so the decimal and group
			// separators follow the machine's settings. On failure it writes 0 into m_Output.
			return double.TryParse(value, out m_Output);
		}
	}


	public class IntegerParser : TextParser<int>
	{
		public override bool TryParse(string value)
		{
			Clear();
			// int.TryParse rejects fractions and values outside the Int32 range, and writes 0 into
			// m_Output in those cases.
			return int.TryParse(value, out m_Output);
		}
	}


	public class Length2Parser : TextParser<Length2>
	{
		private IParser<string, Length> m_LengthParser;
		private ListParser<Length> m_LengthListParser;
		
		
		/// <summary>
		/// Both count arguments to the ListParser are 2 here, where Length3Parser passes 2 and 3.
		/// The separator character splits the text between components.
		/// </summary>
		public Length2Parser(IParser<string, Length> lengthParser, char separator)
		{
			m_LengthParser = lengthParser;
			m_LengthListParser = new ListParser<Length>(
				lengthParser,
				2, 2, separator, trim: true
			);
		}


		public override bool TryParse(string value)
		{
			// Setup
			Clear();
			
			// Parse
			if (m_LengthListParser.TryParse(value))
			{
				// Succeeded - use parsed result
				IReadOnlyList<Length> result = m_LengthListParser.output;
				// The zero value uses the element parser's implicitUnit when it is a
				// QualifiedValueParser, and Meters otherwise. The loop then overwrites the slots
				// it has entries for.
				m_Output = Length2.Zero(m_LengthParser is QualifiedValueParser<Length, LengthUnit> q ? q.implicitUnit : LengthUnit.Meters);
				for (int i = 0; i < result.Count; i++)
					m_Output[i] = result[i];

				// Done
				return true;
			}
			else
			{
				// Neither branch of this TryParse calls AddFrom, so the list parser's messages are
				// not copied here, unlike in Length3Parser.
				return false;
			}
		}
	}


	public class Length3Parser : TextParser<Length3>
	{
		private IParser<string, Length> m_LengthParser;
		private ListParser<Length> m_LengthListParser;
		
		
		public Length3Parser(IParser<string, Length> lengthParser, char separator)
		{
			m_LengthParser = lengthParser;
			m_LengthListParser = new ListParser<Length>(
				lengthParser,
				2, 3, separator, trim: true
			);
		}


		public override bool TryParse(string value)
		{
			// Setup
			Clear();
			
			// Parse
			if (m_LengthListParser.TryParse(value))
			{
				// Succeeded - use parsed result
				AddFrom(m_LengthListParser);
				IReadOnlyList<Length> result = m_LengthListParser.output;
				// With two entries the loop fills only x and y. z keeps the zero length in the
				// element parser's implicit unit, or in Meters when that parser is not a
				// QualifiedValueParser.
				m_Output = Length3.Zero(m_LengthParser is QualifiedValueParser<Length, LengthUnit> q ? q.implicitUnit : LengthUnit.Meters);
				for (int i = 0; i < result.Count; i++)
					m_Output[i] = result[i];

				// Done
				return true;
			}
			else
			{
				// Failed - propagate message
				AddFrom(m_LengthListParser);
				return false;
			}
		}
	}


	public class LengthParser : QualifiedValueParser<Length, LengthUnit>
	{
		/// <summary>
		/// implicitUnit defaults to Meters. TryParse applies it whenever the text names no unit.
		/// </summary>
		public LengthParser(
			LengthUnitParser unitParser,
			LengthUnit implicitUnit = LengthUnit.Meters
		) : base(unitParser, implicitUnit)
		{
		}


		public override bool TryParse(string input)
		{
			Clear();
			Match match = pattern.Match(input);
			(_, _, bool hasValue, bool hasNumerator, bool hasUnit) = TryParseMatchGroups(match, out double value, out int numerator, out LengthUnit units, out double unitLength);
			// For text holding 2.5 with no unit, m_Output becomes Length(implicitUnit, 2.5, 1) and
			// the call returns true. Text with no number still sets a zero length but returns
			// false.
			m_Output = new Length(
				hasUnit ? units : implicitUnit,
				hasValue ? value : 0.0,
				hasNumerator ? numerator : 1
			);
			return hasValue;
		}


		/// <summary>
		/// Works without Clear or m_Output. It passes the raw parsed unit, value and numerator to
		/// Length, and returns true only when the text has both a number and a unit.
		/// </summary>
		public bool TryParseExplicit(string text, out Length length)
		{
			Match match = pattern.Match(text);
			(_, _, bool hasValue, bool hasNumerator, bool hasUnit) = TryParseMatchGroups(match, out double value, out int numerator, out LengthUnit units, out double unitLength);
			length = new Length(
				units,
				value,
				numerator
			);
			return hasValue && hasUnit;
		}


		/// <summary>
		/// Given a regex Match with groupings matching this patterns named "value", "numerator"/
		/// "denominator", and "unit"; parse out length, convert it to whatever unit it's in (defaulting
		/// to the given unit if unspecified), and then convert it to the target unit.
		/// </summary>
		public double ParseMatchGroupsAsLengthInUnit(Match match, LengthUnit unit)
		{
			// The third output, named numerator in TryParse, serves as the divisor here; qn is not
			// read.
			TryParseMatchGroups(match, out double value, out int divisor, out LengthUnit qUnit, out double qn);
			// The default LengthUnit value stands for no parsed unit. Only in that case does the
			// target unit interpret the number, so it is returned as it is.
			if (qUnit == default(LengthUnit))
				return value / divisor;
			else
			{
				// The amount is turned into meters through qUnit.GetLengthInMeters(divisor), then
				// divided by the meters in one target unit. For value 3 and divisor 2, this is 3 ×
				// qUnit.GetLengthInMeters(2) ÷ unit.GetLengthInMeters(1).
				value *= qUnit.GetLengthInMeters(divisor);
				value /= unit.GetLengthInMeters(1);
				return value;
			}
		}
	}


	public class LengthUnitParser : UnitParser<LengthUnit>
	{
		/// <summary>
		/// Keys are exact spellings, including plural and shortened forms and symbols such as µm,
		/// the double quote for inches, the apostrophe for feet, and the spaced nautical mile
		/// forms.
		/// </summary>
		public LengthUnitParser()
		{
			// Metric
			m_Lookup.Add("µm", LengthUnit.Micrometers);
			m_Lookup.Add("um", LengthUnit.Micrometers);
			m_Lookup.Add("micrometer", LengthUnit.Micrometers);
			m_Lookup.Add("micrometers", LengthUnit.Micrometers);
			m_Lookup.Add("mm", LengthUnit.Millimeters);
			m_Lookup.Add("mms", LengthUnit.Millimeters);
			m_Lookup.Add("milli", LengthUnit.Millimeters);
			m_Lookup.Add("millis", LengthUnit.Millimeters);
			m_Lookup.Add("millimeter", LengthUnit.Millimeters);
			m_Lookup.Add("millimeters", LengthUnit.Millimeters);

			m_Lookup.Add("cm", LengthUnit.Centimeters);
			m_Lookup.Add("cms", LengthUnit.Centimeters);
			m_Lookup.Add("centi", LengthUnit.Centimeters);
			m_Lookup.Add("centis", LengthUnit.Centimeters);
			m_Lookup.Add("centimeter", LengthUnit.Centimeters);
			m_Lookup.Add("centimeters", LengthUnit.Centimeters);
			
			m_Lookup.Add("m", LengthUnit.Meters);
			m_Lookup.Add("ms", LengthUnit.Meters);
			m_Lookup.Add("meter", LengthUnit.Meters);
			m_Lookup.Add("meters", LengthUnit.Meters);

			// Typographic
			m_Lookup.Add("tw", LengthUnit.Twentieths);
			m_Lookup.Add("tws", LengthUnit.Twentieths);
			m_Lookup.Add("tp", LengthUnit.Twentieths);
			m_Lookup.Add("tps", LengthUnit.Twentieths);
			m_Lookup.Add("twp", LengthUnit.Twentieths);
			m_Lookup.Add("twps", LengthUnit.Twentieths);
			m_Lookup.Add("twip", LengthUnit.Twentieths);
			m_Lookup.Add("twips", LengthUnit.Twentieths);
			// Keys made of digits, such as 20 and 20ths, are unit names for Twentieths here, not
			// amounts.
			m_Lookup.Add("20", LengthUnit.Twentieths);
			m_Lookup.Add("20s", LengthUnit.Twentieths);
			m_Lookup.Add("20th", LengthUnit.Twentieths);
			m_Lookup.Add("20ths", LengthUnit.Twentieths);
			m_Lookup.Add("twentieth", LengthUnit.Twentieths);
			m_Lookup.Add("twentieths", LengthUnit.Twentieths);

			m_Lookup.Add("pt", LengthUnit.Points);
			m_Lookup.Add("pts", LengthUnit.Points);
			m_Lookup.Add("pnt", LengthUnit.Points);
			m_Lookup.Add("pnts", LengthUnit.Points);
			m_Lookup.Add("point", LengthUnit.Points);
			m_Lookup.Add("points", LengthUnit.Points);

			m_Lookup.Add("pc", LengthUnit.Picas);
			m_Lookup.Add("pcs", LengthUnit.Picas);
			m_Lookup.Add("pics", LengthUnit.Picas);
			m_Lookup.Add("pica", LengthUnit.Picas);
			m_Lookup.Add("picas", LengthUnit.Picas);

			m_Lookup.Add("bc", LengthUnit.Barleycorns);
			m_Lookup.Add("bcs", LengthUnit.Barleycorns);
			m_Lookup.Add("corn", LengthUnit.Barleycorns);
			m_Lookup.Add("corns", LengthUnit.Barleycorns);
			m_Lookup.Add("bcrn", LengthUnit.Barleycorns);
			m_Lookup.Add("bcrns", LengthUnit.Barleycorns);
			m_Lookup.Add("bcorn", LengthUnit.Barleycorns);
			m_Lookup.Add("bcorns", LengthUnit.Barleycorns);
			m_Lookup.Add("barley", LengthUnit.Barleycorns);
			m_Lookup.Add("barleys", LengthUnit.Barleycorns);
			m_Lookup.Add("barleycorn", LengthUnit.Barleycorns);
			m_Lookup.Add("barleycorns", LengthUnit.Barleycorns);

			m_Lookup.Add("dg", LengthUnit.Digits);
			m_Lookup.Add("dgs", LengthUnit.Digits);
			m_Lookup.Add("dig", LengthUnit.Digits);
			m_Lookup.Add("digs", LengthUnit.Digits);
			m_Lookup.Add("digi", LengthUnit.Digits);
			m_Lookup.Add("digis", LengthUnit.Digits);
			m_Lookup.Add("digit", LengthUnit.Digits);
			m_Lookup.Add("digits", LengthUnit.Digits);

			// The single-letter keys i, f, y, r and c resolve to Inches, Feet, Yards, Rods and
			// Chains in this table.
			m_Lookup.Add("i", LengthUnit.Inches);
			m_Lookup.Add("is", LengthUnit.Inches);
			m_Lookup.Add("in", LengthUnit.Inches);
			m_Lookup.Add("ins", LengthUnit.Inches);
			m_Lookup.Add("inch", LengthUnit.Inches);
			m_Lookup.Add("inches", LengthUnit.Inches);
			m_Lookup.Add("\"", LengthUnit.Inches);

			m_Lookup.Add("nl", LengthUnit.Nails);
			m_Lookup.Add("nls", LengthUnit.Nails);
			m_Lookup.Add("nail", LengthUnit.Nails);
			m_Lookup.Add("nails", LengthUnit.Nails);

			m_Lookup.Add("palm", LengthUnit.Palms);
			m_Lookup.Add("palms", LengthUnit.Palms);

			m_Lookup.Add("sht", LengthUnit.Shatments);
			m_Lookup.Add("shts", LengthUnit.Shatments);
			m_Lookup.Add("shit", LengthUnit.Shatments);
			m_Lookup.Add("shits", LengthUnit.Shatments);
			m_Lookup.Add("shat", LengthUnit.Shatments);
			m_Lookup.Add("shats", LengthUnit.Shatments);
			m_Lookup.Add("shatment", LengthUnit.Shatments);
			m_Lookup.Add("shatments", LengthUnit.Shatments);

			m_Lookup.Add("li", LengthUnit.Links);
			m_Lookup.Add("lis", LengthUnit.Links);
			m_Lookup.Add("lnk", LengthUnit.Links);
			m_Lookup.Add("lnks", LengthUnit.Links);
			m_Lookup.Add("link", LengthUnit.Links);
			m_Lookup.Add("links", LengthUnit.Links);

			m_Lookup.Add("f", LengthUnit.Feet);
			m_Lookup.Add("ft", LengthUnit.Feet);
			m_Lookup.Add("feet", LengthUnit.Feet);
			m_Lookup.Add("'", LengthUnit.Feet);

			m_Lookup.Add("cbt", LengthUnit.Cubits);
			m_Lookup.Add("cbts", LengthUnit.Cubits);
			m_Lookup.Add("cubit", LengthUnit.Cubits);
			m_Lookup.Add("cubits", LengthUnit.Cubits);

			m_Lookup.Add("pace", LengthUnit.Paces);
			m_Lookup.Add("paces", LengthUnit.Paces);

			m_Lookup.Add("y", LengthUnit.Yards);
			m_Lookup.Add("ys", LengthUnit.Yards);
			m_Lookup.Add("yd", LengthUnit.Yards);
			m_Lookup.Add("yds", LengthUnit.Yards);
			m_Lookup.Add("yrd", LengthUnit.Yards);
			m_Lookup.Add("yrds", LengthUnit.Yards);
			m_Lookup.Add("yard", LengthUnit.Yards);
			m_Lookup.Add("yards", LengthUnit.Yards);

			m_Lookup.Add("step", LengthUnit.Steps);
			m_Lookup.Add("steps", LengthUnit.Steps);

			m_Lookup.Add("rope", LengthUnit.Ropes);
			m_Lookup.Add("ropes", LengthUnit.Ropes);

			m_Lookup.Add("r", LengthUnit.Rods);
			m_Lookup.Add("rs", LengthUnit.Rods);
			m_Lookup.Add("rd", LengthUnit.Rods);
			m_Lookup.Add("rds", LengthUnit.Rods);
			m_Lookup.Add("rod", LengthUnit.Rods);
			m_Lookup.Add("rods", LengthUnit.Rods);

			m_Lookup.Add("c", LengthUnit.Chains);
			m_Lookup.Add("cs", LengthUnit.Chains);
			m_Lookup.Add("ch", LengthUnit.Chains);
			m_Lookup.Add("chs", LengthUnit.Chains);
			m_Lookup.Add("chain", LengthUnit.Chains);
			m_Lookup.Add("chains", LengthUnit.Chains);

			m_Lookup.Add("fu", LengthUnit.Furlongs);
			m_Lookup.Add("fus", LengthUnit.Furlongs);
			m_Lookup.Add("fr", LengthUnit.Furlongs);
			m_Lookup.Add("frs", LengthUnit.Furlongs);
			m_Lookup.Add("fur", LengthUnit.Furlongs);
			m_Lookup.Add("furs", LengthUnit.Furlongs);
			m_Lookup.Add("furlong", LengthUnit.Furlongs);
			m_Lookup.Add("furlongs", LengthUnit.Furlongs);

			m_Lookup.Add("mi", LengthUnit.Miles);
			m_Lookup.Add("mis", LengthUnit.Miles);
			m_Lookup.Add("mile", LengthUnit.Miles);
			m_Lookup.Add("miles", LengthUnit.Miles);

			m_Lookup.Add("fat", LengthUnit.Fathoms);
			m_Lookup.Add("fats", LengthUnit.Fathoms);
			m_Lookup.Add("ftm", LengthUnit.Fathoms);
			m_Lookup.Add("ftms", LengthUnit.Fathoms);
			m_Lookup.Add("fath", LengthUnit.Fathoms);
			m_Lookup.Add("faths", LengthUnit.Fathoms);
			m_Lookup.Add("fatm", LengthUnit.Fathoms);
			m_Lookup.Add("fatms", LengthUnit.Fathoms);
			m_Lookup.Add("fthm", LengthUnit.Fathoms);
			m_Lookup.Add("fthms", LengthUnit.Fathoms);
			m_Lookup.Add("fathom", LengthUnit.Fathoms);
			m_Lookup.Add("fathoms", LengthUnit.Fathoms);

			m_Lookup.Add("cb", LengthUnit.Cables);
			m_Lookup.Add("cbs", LengthUnit.Cables);
			m_Lookup.Add("cab", LengthUnit.Cables);
			m_Lookup.Add("cabs", LengthUnit.Cables);
			m_Lookup.Add("cbl", LengthUnit.Cables);
			m_Lookup.Add("cbls", LengthUnit.Cables);
			m_Lookup.Add("cable", LengthUnit.Cables);
			m_Lookup.Add("cables", LengthUnit.Cables);

			// nm maps to NauticalMiles. The smallest metric unit in this table is Micrometers.
			m_Lookup.Add("nm", LengthUnit.NauticalMiles);
			m_Lookup.Add("nms", LengthUnit.NauticalMiles);
			m_Lookup.Add("nmi", LengthUnit.NauticalMiles);
			m_Lookup.Add("nmis", LengthUnit.NauticalMiles);
			m_Lookup.Add("naut", LengthUnit.NauticalMiles);
			m_Lookup.Add("nauts", LengthUnit.NauticalMiles);
			m_Lookup.Add("nautical", LengthUnit.NauticalMiles);
			m_Lookup.Add("nauticals", LengthUnit.NauticalMiles);
			m_Lookup.Add("nauticalmile", LengthUnit.NauticalMiles);
			m_Lookup.Add("nauticalmiles", LengthUnit.NauticalMiles);
			// These two keys contain a space, so they match only unit text that keeps the inner
			// space.
			m_Lookup.Add("nautical mile", LengthUnit.NauticalMiles);
			m_Lookup.Add("nautical miles", LengthUnit.NauticalMiles);
		}
	}
}
