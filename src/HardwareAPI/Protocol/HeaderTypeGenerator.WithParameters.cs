namespace Valvalix.HardwareAPI.Protocol
{
    /// <summary>
    /// A generator of header types.
    /// </summary>
    /// <typeparam name="THeaderTypeProvider">The type of the header type provider.</typeparam>
    /// <typeparam name="TParameters">The type of the parameters.</typeparam>
    public abstract partial class HeaderTypeGenerator<THeaderTypeProvider, TParameters> : HeaderTypeGenerator<THeaderTypeProvider> where TParameters : struct
    {
        protected TParameters m_Parameters;

        protected abstract void AssertParametersValid(in TParameters parameters);

        /// <summary>
        /// Gets the parameters.
        /// </summary>
        /// <value>The parameters.</value>
        public ref TParameters parameters
        {
            // The getter returns a reference to the stored field rather than a copy, so callers
            // can edit the parameters in place and those edits reach the next Generate call.
            get
            {
                return ref m_Parameters;
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="HeaderTypeGenerator{THeaderTypeProvider, TParameters}"/> class.
        /// </summary>
        /// <param name="headerTypeProvider">The header type provider.</param>
        public HeaderTypeGenerator(in THeaderTypeProvider headerTypeProvider) : base(in headerTypeProvider) { }
        /// <summary>
        /// Initializes a new instance of the <see cref="HeaderTypeGenerator{THeaderTypeProvider, TParameters}"/> class.
        /// </summary>
        /// <param name="headerTypeProvider">The header type provider.</param>
        /// <param name="parameters">The parameters.</param>
        public HeaderTypeGenerator(in THeaderTypeProvider headerTypeProvider, in TParameters parameters) : base(in headerTypeProvider)
        {
            // The stored parameters are a copy of the argument. The constructor without parameters
            // leaves them at the struct's default value.
            m_Parameters = parameters;
        }

        /// <summary>
        /// Generates header types into the builder with the specified parameters.
        /// </summary>
        /// <param name="builder">The builder.</param>
        /// <param name="parameters">The parameters.</param>
        public void Generate(in ProtocolDefinitionBuilder builder, in TParameters parameters)
        {
            // These parameters overwrite the stored ones and stay in place after the call, so a
            // later Generate without arguments reuses them.
            m_Parameters = parameters;
            Generate(in builder);
        }
        /// <summary>
        /// Generates header types into the builder.
        /// </summary>
        /// <param name="builder">The builder.</param>
        public override void Generate(in ProtocolDefinitionBuilder builder)
        {
            // The parameters are checked before anything is passed to the base generator. If the
            // check throws, the builder receives no header types from this call.
            AssertParametersValid(in m_Parameters);
            base.Generate(in builder);
        }
    }
}
