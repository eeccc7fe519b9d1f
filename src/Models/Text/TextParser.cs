/*
 * Parser base fixed to string input, shared by the text parsers.
 */
namespace Valvalix.Models.Text
{
    public abstract class TextParser<TOutput> : Parser<string, TOutput>
    {
        protected TextParser()
            : base() { }
    }
}
