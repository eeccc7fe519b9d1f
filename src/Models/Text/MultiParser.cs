/*
 * Tries the given parsers in order and takes the output of the first one that succeeds. If none
 * succeeds, or no parsers were given, the output is reset to default and false is returned.
 */
namespace Valvalix.Models.Text
{
    public class MultiParser<T> : TextParser<T>
    {
        private readonly TextParser<T>[] m_Parsers;

        public MultiParser(params TextParser<T>[] parsers)
        {
            m_Parsers = parsers;
        }

        public override bool TryParse(string input)
        {
            Clear();

            foreach (var parser in m_Parsers)
            {
                if (parser.TryParse(input))
                {
                    m_Output = parser.output;
                    return true;
                }
            }

            m_Output = default(T);
            return false;
        }
    }
}
