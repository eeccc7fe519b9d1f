using System;

using Valvalix.Models.Physical;
using Valvalix.Models.Text;

namespace Valvalix.Models
{
	/// <summary>
	/// Describes a configuration object that can be provided to parsers to customize the behaviour of the parser.
	/// </summary>
	public interface IValueParseContext
	{
		/// <summary>
		/// Gets the implicit <see cref="LengthUnit"/> to use when no unit is given.
		/// </summary>
		LengthUnit implicitLengthUnit { get; }
		/// <summary>
		/// Gets the implicit <see cref="AngleUnit"/> to use when no unit is given.
		/// </summary>
		AngleUnit implicitAngleUnit { get; }

		/// <summary>
		/// Gets the list separator character.
		/// </summary>
		char listSeparator { get; }

		/// <summary>
		/// Gets the constant prefix string, e.g. #.
		/// </summary>
		string constantPrefix { get; }

		/// <summary>
		/// Gets the variable prefix string, e.g. $.
		/// </summary>
		string variablePrefix { get; }

		/// <summary>
		/// Gets the <see cref="TypeDictionary"/> which provides a means of converting common type names to <see cref="Type"/> objects.
		/// </summary>
		TypeDictionary typeLookup { get; }

		/// <summary>
		/// Gets the <see cref="ParserProvider"/> instance providing the string parsers for types.
		/// </summary>
		ParserProvider<string> parserProvider { get; }
	}
}
