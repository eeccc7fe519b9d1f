/*
 * Base for generators that contribute header types. A subclass yields its header types from
 * GenerateHeaderTypes, drawing on the provider stored at construction. Generate then adds each one
 * to the builder in the order it was yielded.
 */
using System.Collections.Generic;

namespace Valvalix.HardwareAPI.Protocol
{
    public abstract class HeaderTypeGenerator<THeaderTypeProvider> : IProtocolDefinitionGenerator
    {
        protected THeaderTypeProvider m_HeaderTypeProvider;

        protected abstract IEnumerable<HeaderType> GenerateHeaderTypes();

        public HeaderTypeGenerator( in THeaderTypeProvider headerTypeProvider )
        {
            m_HeaderTypeProvider = headerTypeProvider;
        }

        /// <summary>
        /// Virtual, so that a subclass can run its own steps before or after the header types are
        /// added.
        /// </summary>
        public virtual void Generate( in ProtocolDefinitionBuilder builder )
        {
            foreach ( HeaderType headerType in GenerateHeaderTypes() )
            {
                builder.AddHeaderType( headerType );
            }
        }
    }
}
