using System.Linq;

namespace Valvalix.Models.NodeModel.Text
{
	/// <summary>
	/// Describes a parser whose purpose is to produce a <see cref="ValueExpression{T}"/> from a string.
	/// </summary>
	/// <typeparam name="T">A struct implementation of <see cref="IValue"/>.</typeparam>
	public class ValueExpressionParser<T> : ExpressionParser<T> where T : struct
	{
		private readonly Models.Text.TextParser<T> m_ValueParser;

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="valueParser">The <see cref="Text.TextParser{T}"/> to use to parse the input into a <see cref="Value{T}"/>.</param>
		public ValueExpressionParser(Models.Text.TextParser<T> valueParser)
		{
			m_ValueParser = valueParser;
		}

		/// <inheritdoc/>
		public override bool TryParse(string input) {
			if(m_ValueParser.TryParse(input)) {
				// The wrapped parser's output is read only after it reports success. On failure
				// the previous output stays in place.
				m_Output = new ValueExpression<T>(m_ValueParser.output);
				return true;
			}
			// Nothing is recorded here on failure. Any errors or warnings come from the wrapped
			// value parser.
			return false;
		}
	}
}
