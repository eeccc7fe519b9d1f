/*
 * Parses text into two- or three-component angles. A ListParser splits the text around one element
 * angle parser, and the parsed elements are then copied into a zeroed Angle2 or Angle3. Both
 * parsers call Clear first and copy the list parser's messages with AddFrom, on success and on
 * failure alike.
 */
using Valvalix.Models.Physical;
using System.Collections.Generic;

namespace Valvalix.Models.Text
{
	public class Angle2Parser : TextParser<Angle2>
	{
		private IParser<string, Angle> m_AngleParser;
		private ListParser<Angle> m_AngleListParser;
		
		
		public Angle2Parser(IParser<string, Angle> angleParser, char separator)
		{
			m_AngleParser = angleParser;
			m_AngleListParser = new ListParser<Angle>(
				angleParser,
				2, 2, separator, trim: true
			);
		}


		public override bool TryParse(string value)
		{
			// Setup
			Clear();
			
			// Parse
			if (m_AngleListParser.TryParse(value))
			{
				// Succeeded - use parsed result
				AddFrom(m_AngleListParser);
				IReadOnlyList<Angle> result = m_AngleListParser.output;
				// The zero value takes its unit from the element parser's implicitUnit when that
				// parser is a QualifiedValueParser, and uses Degrees otherwise. Any slot the loop
				// does not fill keeps this zero.
				m_Output = Angle2.Zero(m_AngleParser is QualifiedValueParser<Angle, AngleUnit> q ? q.implicitUnit : AngleUnit.Degrees);
				for (int i = 0; i < result.Count; i++)
					m_Output[i] = result[i];

				// Done
				return true;
			}
			else
			{
				// Failed - propagate message
				AddFrom(m_AngleListParser);
				return false;
			}
		}
	}


	public class Angle3Parser : TextParser<Angle3>
	{
		private IParser<string, Angle> m_AngleParser;
		private ListParser<Angle> m_AngleListParser;
		
		
		public Angle3Parser(IParser<string, Angle> angleParser, char separator)
		{
			m_AngleParser = angleParser;
			// The count arguments here are 2 and 3, where Angle2Parser passes 2 and 2.
			m_AngleListParser = new ListParser<Angle>(
				angleParser,
				2, 3, separator, trim: true
			);
		}


		public override bool TryParse(string value)
		{
			// Setup
			Clear();
			
			// Parse
			if (m_AngleListParser.TryParse(value))
			{
				// Succeeded - use parsed result
				AddFrom(m_AngleListParser);
				IReadOnlyList<Angle> result = m_AngleListParser.output;
				m_Output = Angle3.Zero(m_AngleParser is QualifiedValueParser<Angle, AngleUnit> q ? q.implicitUnit : AngleUnit.Degrees);
				// The loop copies only result.Count entries. With two entries it fills x and y,
				// and z stays the zero angle built in the implicit unit.
				for (int i = 0; i < result.Count; i++)
					m_Output[i] = result[i];

				// Done
				return true;
			}
			else
			{
				// Failed - propagate message
				AddFrom(m_AngleListParser);
				return false;
			}
		}
	}
}
