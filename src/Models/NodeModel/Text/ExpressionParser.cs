/*
 * Parses symbolic expressions: text that, once trimmed, starts with a configured prefix becomes an
 * expression named by the rest of the text. Two parallel hierarchies exist, one producing untyped
 * ISymbolicExpression and a generic one producing ISymbolicExpression<T> for a struct value type.
 * In each, the abstract base does the prefix check and a subclass chooses the expression by
 * overriding InitializeExpression, which ConstantExpressionParser does to build constant
 * expressions.
 */
using Valvalix.Models.Text;
using System;

namespace Valvalix.Models.NodeModel.Text
{
    public abstract class ExpressionParser : TextParser<IExpression> { }

    public class ConstantExpressionParser : SymbolicExpressionParser
    {
        public ConstantExpressionParser(string prefix) : base(prefix) { }

        protected override ISymbolicExpression InitializeExpression(string symbol) => new ConstantExpression(symbol);
    }

    public class ConstantExpressionParser<T> : SymbolicExpressionParser<T> where T : struct
    {
        public ConstantExpressionParser(string prefix) : base(prefix) { }

        protected override ISymbolicExpression<T> InitializeExpression(string symbol) => new ConstantExpression<T>(symbol);
    }

    public abstract class SymbolicExpressionParser : TextParser<ISymbolicExpression>
    {
        protected readonly string m_Prefix;

        public SymbolicExpressionParser(string prefix)
        {
            m_Prefix = prefix;
        }

        /// <summary>
        /// With prefix "#", "  #gap " trims to "#gap" and gives symbol "gap"; "#" alone gives an
        /// empty symbol, and an empty prefix matches any text. On failure m_Output is left as it
        /// was.
        /// </summary>
        public override bool TryParse(string input)
        {
            input = input.Trim();
            if (input.StartsWith(m_Prefix))
            {
                var symbol = input.Substring(m_Prefix.Length);
                m_Output = InitializeExpression(symbol);
                return true;
            }
            return false;
        }

        protected abstract ISymbolicExpression InitializeExpression(string symbol);
    }

    public abstract class ExpressionParser<T> : TextParser<IExpression<T>> where T : struct {}

    public abstract class SymbolicExpressionParser<T> : ExpressionParser<T> where T : struct
    {
        protected readonly string m_Prefix;

        public SymbolicExpressionParser(string prefix)
        {
            m_Prefix = prefix;
        }

        /// <summary>
        /// Same prefix rule as the untyped parser; the result is an IExpression&lt;T&gt;, so it can
        /// sit beside a literal value parser in a MultiParser.
        /// </summary>
        public override bool TryParse(string input)
        {
            input = input.Trim();
            if (input.StartsWith(m_Prefix))
            {
                var symbol = input.Substring(m_Prefix.Length);
                m_Output = InitializeExpression(symbol);
                return true;
            }
            return false;
        }

        protected abstract ISymbolicExpression<T> InitializeExpression(string symbol);
    }
}
