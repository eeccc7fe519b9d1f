using System;
using System.Collections.Generic;

namespace Valvalix.Models
{
    public class ParserProvider<TInput>
    {
        /// <summary>
        /// <para>The parsers by output type.</para>
        /// </summary>
        public Dictionary<Type, IParser<TInput>> m_Parsers;

        public ParserProvider()
            => m_Parsers = new Dictionary<Type, IParser<TInput>>();

        /// <summary>
        /// A later parser for the same output type replaces the earlier one.
        /// </summary>
        public void AddParser<TOutput>(IParser<TInput, TOutput> parser)
            => m_Parsers[typeof(TOutput)] = parser;

        public bool TryGetParser(Type type, out IParser<TInput> parser)
            => m_Parsers.TryGetValue(type, out parser);

        public bool TryGetParser<TOutput>(out IParser<TInput, TOutput> parser)
        {
            if (m_Parsers.TryGetValue(typeof(TOutput), out var p))
            {
                // Returns true even when the stored parser is not of the requested generic type;
                // parser is then null.
                parser = p as IParser<TInput, TOutput>;
                return true;
            }

            parser = null;
            return false;
        }
    }
}
