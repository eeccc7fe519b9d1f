namespace Valvalix.HardwareAPI.Protocol
{
    /// <summary>
    /// Used to quickly generate definitions provided by Valvalix. You must call <see cref="Generate(in ProtocolDefinitionBuilder)"/> and then call <see cref="ProtocolDefinitionBuilder.Build()"/> to retrieve the resulting <see cref="ProtocolDefinition"/>.
    /// </summary>
    public interface IProtocolDefinitionGenerator
    {
        /// <summary>
        /// Adds the required definitions defined by the <see cref="IProtocolDefinitionGenerator"/>.
        /// </summary>
        /// <param name="builder">The builder.</param>
        void Generate(in ProtocolDefinitionBuilder builder);
    }
}
