/*
 * Accepts any text unchanged as its output, so parsing never fails.
 */
namespace Valvalix.Models.Text
{
    public class StringParser : TextParser<string>
    {
        public override bool TryParse(string value)
        {
            Clear();

            m_Output = value;

            return true;
        }
    }
}
