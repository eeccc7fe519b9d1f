/*
 * Fills a ValueParseContext with the default text parsers for node property values: plain scalars,
 * lengths and angles with their two- and three-part forms, expression wrappers that accept a
 * constant or variable symbol in place of a literal, lists of length and angle expressions, and
 * symbolic expressions with no value type. The dynamic types are marked in typeLookup before any
 * parser is built, so the TypeParser is handed a lookup that already holds them. Every parser ends
 * up in parserProvider, which NodeFactory queries by a property's declared type, so a parser's
 * output type decides which properties it serves.
 */
using Valvalix.Models.Physical;
using Valvalix.Models.Text;

namespace Valvalix.Models.NodeModel.Text
{
    public class DefaultValueParseContext : ValueParseContext
    {
        public DefaultValueParseContext(char listSeparator, string constantPrefix, string variablePrefix, LengthUnit implicitLengthUnit, AngleUnit implicitAngleUnit)
            : base(listSeparator, constantPrefix, variablePrefix, implicitLengthUnit, implicitAngleUnit)
        {
            DefineSupportedDynamicTypes();
            DefinePropertyValueParsers(listSeparator, constantPrefix, variablePrefix);
        }

        /// <summary>
        /// Marks the six length and angle types, scalar, two-part and three-part, in typeLookup;
        /// Dictionary.Add throws if any of them is already present.
        /// </summary>
        void DefineSupportedDynamicTypes()
        {
            typeLookup.Add(typeof(Length), true);
            typeLookup.Add(typeof(Length2), true);
            typeLookup.Add(typeof(Length3), true);
            typeLookup.Add(typeof(Angle), true);
            typeLookup.Add(typeof(Angle2), true);
            typeLookup.Add(typeof(Angle3), true);
        }

        /// <summary>
        /// Lets a property hold either a symbol or a literal: with the "#" and "$" prefixes set by
        /// the tree parsers, "#gap" gives a constant expression named gap, "$gap" a variable one,
        /// and "2.5" is left to the value parser. The prefixed parsers are listed ahead of the
        /// literal one in the MultiParser. The combined parser is registered and also returned so
        /// list parsers can reuse it.
        /// </summary>
        TextParser<IExpression<T>> DefineExpressionParser<T>(TextParser<T> valueParser) where T : struct
        {
            var constantExpressionParser = new ConstantExpressionParser<T>(constantPrefix);
            var variableExpressionParser = new VariableExpressionParser<T>(variablePrefix);
            var valueExpressionParser = new ValueExpressionParser<T>(valueParser);
            var expressionParser = new MultiParser<IExpression<T>>(constantExpressionParser, variableExpressionParser, valueExpressionParser);
            parserProvider.AddParser(expressionParser);
            return expressionParser;
        }

        void DefinePropertyValueParsers(char listSeparator, string constantPrefix, string variablePrefix)
        {
            var stringParser = new StringParser();
            var boolParser = new BooleanParser();
            var intParser = new IntegerParser();
            var doubleParser = new DoubleParser();

            var lengthTokenParser = new LengthUnitParser();
            // The scalar length parser is handed implicitLengthUnit, which both tree parsers set
            // to meters.
            var lengthParser = new LengthParser(lengthTokenParser, implicitLengthUnit);
            // The two- and three-part parsers are built on the scalar length parser and the shared
            // listSeparator.
            var length2Parser = new Length2Parser(lengthParser, listSeparator);
            var length3Parser = new Length3Parser(lengthParser, listSeparator);

            var angleUnitTokenParser = new AngleUnitParser();
            var angleParser = new AngleParser(angleUnitTokenParser, implicitAngleUnit);
            var angle2Parser = new Angle2Parser(angleParser, listSeparator);
            var angle3Parser = new Angle3Parser(angleParser, listSeparator);

            // Built after DefineSupportedDynamicTypes has filled typeLookup.
            var typeParser = new TypeParser(typeLookup);

            parserProvider.AddParser(typeParser);
            parserProvider.AddParser(stringParser);
            parserProvider.AddParser(boolParser);
            parserProvider.AddParser(intParser);
            parserProvider.AddParser(doubleParser);
            parserProvider.AddParser(lengthTokenParser);
            parserProvider.AddParser(lengthParser);
            parserProvider.AddParser(length2Parser);
            parserProvider.AddParser(length3Parser);
            parserProvider.AddParser(angleUnitTokenParser);
            parserProvider.AddParser(angleParser);
            parserProvider.AddParser(angle2Parser);
            parserProvider.AddParser(angle3Parser);

            var lengthExpressionParser = DefineExpressionParser(lengthParser);
            var length2ExpressionParser = DefineExpressionParser(length2Parser);
            var length3ExpressionParser = DefineExpressionParser(length3Parser);

            // Lists hold expressions rather than plain lengths, so one list can mix symbols and
            // literals.
            var lengthListParser = new ListParser<IExpression<Length>>(lengthExpressionParser, 0, 3, listSeparator, false);

            parserProvider.AddParser(lengthListParser);

            var angleExpressionParser = DefineExpressionParser(angleParser);
            var angle2ExpressionParser = DefineExpressionParser(angle2Parser);
            var angle3ExpressionParser = DefineExpressionParser(angle3Parser);

            var angleListParser = new ListParser<IExpression<Angle>>(angleExpressionParser, 0, 3, listSeparator, false);

            parserProvider.AddParser(angleListParser);

            // These untyped parsers produce ISymbolicExpression with no value type; there is no
            // literal form here, and neither parser accepts text without its own prefix.
            var constantExpressionParser = new ConstantExpressionParser(constantPrefix);
            var variableExpressionParser = new VariableExpressionParser(variablePrefix);
            var symbolicExpressionParser = new MultiParser<ISymbolicExpression>(constantExpressionParser, variableExpressionParser);
            parserProvider.AddParser(symbolicExpressionParser);
        }
    }
}
