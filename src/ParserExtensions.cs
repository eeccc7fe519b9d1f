/*
 * Adapts IParser's stateful TryParse and output property into one call with an out parameter,
 * which is set to default when parsing fails.
 */
using Valvalix.Models;

namespace Valvalix
{
    public static class ParserExtensions
    {
        public static bool TryParse<TInput, TOutput>(this IParser<TInput, TOutput> parser, TInput input, out TOutput output)
        {
            if (parser.TryParse(input))
            {
                output = parser.output;
                return true;
            }

            else
            {
                output = default;
                return false;
            }
        }
    }
}
