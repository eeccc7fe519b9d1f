/*
 * Extends the message type generator with a struct of parameters that subclasses read while
 * yielding message types. Parameters can be set at construction, through the by-ref parameters
 * property, or for a single call with the two-argument Generate. Every Generate first checks them
 * with AssertParametersValid, and only then does the base add the message types.
 */
namespace Valvalix.HardwareAPI.Protocol
{
    public abstract class MessageTypeGenerator<THeaderTypeProvider, TParameters> : MessageTypeGenerator<THeaderTypeProvider> where TParameters : struct
    {
        protected TParameters m_Parameters;

        protected abstract void AssertParametersValid( in TParameters parameters );

        /// <summary>
        /// Returns a reference to the stored struct, so callers can change single members in place
        /// before calling Generate.
        /// </summary>
        public ref TParameters parameters => ref m_Parameters;

        public MessageTypeGenerator( in THeaderTypeProvider headerTypeProvider, params string[] tags ) : base( headerTypeProvider, tags ) { }

        public MessageTypeGenerator( in THeaderTypeProvider headerTypeProvider, in TParameters parameters, params string[] tags ) : base( headerTypeProvider, tags )
        {
            m_Parameters = parameters;
        }

        /// <summary>
        /// The passed parameters replace the stored ones and stay in place after the call, so later
        /// parameterless Generate calls use them as well.
        /// </summary>
        public void Generate( in ProtocolDefinitionBuilder builder, in TParameters parameters )
        {
            m_Parameters = parameters;
            Generate( in builder );
        }

        public override void Generate( in ProtocolDefinitionBuilder builder )
        {
            AssertParametersValid( in m_Parameters );
            base.Generate( in builder );
        }
    }
}
