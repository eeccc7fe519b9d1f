using Valvalix.Models.Physical;
using Valvalix.Models.Text;

namespace Valvalix.Models
{
    /// <summary>
    /// The type lookup and parser provider start empty and are created per context, so each context
    /// keeps its own registrations.
    /// </summary>
    public class ValueParseContext : IValueParseContext
    {
        public LengthUnit implicitLengthUnit { get; }
        public AngleUnit implicitAngleUnit { get; }
        public char listSeparator { get; }
        public string constantPrefix { get; }
        public string variablePrefix { get; }

        /// <summary>
        /// For all types of declared constants.
        /// Used for parsing values, this performs a sanity check that the assigned type is in agreement with the assigning variable.
        /// </summary>
        public TypeDictionary typeLookup { get; }
        public ParserProvider<string> parserProvider { get; }

        /// <summary>
        /// The argument order differs from the property order; the list separator comes first.
        /// </summary>
        public ValueParseContext(char listSeparator, string constantPrefix, string variablePrefix, LengthUnit implicitLengthUnit, AngleUnit implicitAngleUnit)
        {
            this.implicitLengthUnit = implicitLengthUnit;
            this.implicitAngleUnit = implicitAngleUnit;
            this.listSeparator = listSeparator;
            this.constantPrefix = constantPrefix;
            this.variablePrefix = variablePrefix;
            this.typeLookup = new TypeDictionary();
            this.parserProvider = new ParserProvider<string>();
        }
    }
}
