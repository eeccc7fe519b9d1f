/*
 * Base for parsers whose TryParse stores its result in m_Output, which is exposed both typed and
 * as object. Clear also resets that result to default.
 */
namespace Valvalix.Models
{
    public abstract class Parser<TInput, TOutput> : Faultable, IParser<TInput, TOutput>
    {
        protected TOutput m_Output;

        public TOutput output => m_Output;
        object IParser<TInput>.output => m_Output;

        public abstract bool TryParse(TInput input);

        public override void Clear()
        {
            base.Clear();
            m_Output = default;
        }
    }
}
