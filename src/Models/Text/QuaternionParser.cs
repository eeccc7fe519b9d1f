/*
 * Parses exactly four separated numbers into a quaternion, assigning them in order to indices 0 to
 * 3. The four-item list parser reuses its list between calls, and its state is handed to AddFrom
 * whether or not parsing succeeds.
 */
using Valvalix.Models.Physical;

namespace Valvalix.Models.Text
{
    public class QuaternionParser : TextParser<Quaternion>
    {

        private IParser<string, double> m_DoubleParser;

        private ListParser<double> m_DoubleListParser;

        public QuaternionParser(IParser<string, double> doubleParser, char separator)
        {
            m_DoubleParser = doubleParser;
            m_DoubleListParser = new ListParser<double>(doubleParser, 4, 4, separator, true);
        }

        public override bool TryParse(string value)
        {
            Clear();

            if (m_DoubleListParser.TryParse(value))
            {
                AddFrom(m_DoubleListParser);

                var quaternionValues = m_DoubleListParser.output;
                // Starts from Quaternion.Zero() before the four components are written by index.
                m_Output = Quaternion.Zero();
                for(int i = 0; i < quaternionValues.Count; i++)
                {
                    m_Output[i] = quaternionValues[i];
                }

                return true;
            }

            AddFrom(m_DoubleListParser);
            return false;
        }
    }
}
