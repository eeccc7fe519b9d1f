/*
 * Records the discovery exchange as one usage pattern: the host's wakeup message, answered by
 * either a device-info or a tool-info message. It does not create these message types. It looks
 * them up in the builder by header, so it depends on generators that add those message types
 * having run on the same builder first.
 */
namespace Valvalix.HardwareAPI.Protocol
{
    public class DiscoveryUsagePatternGenerator : IProtocolDefinitionGenerator
    {
        private static readonly string[] s_Tags = new []{ "DISCOVERY" };

        private IDiscoveryHeaderTypeProvider m_HeaderTypeProvider;

        public DiscoveryUsagePatternGenerator( IDiscoveryHeaderTypeProvider headerTypeProvider )
        {
            m_HeaderTypeProvider = headerTypeProvider;
        }

        public void Generate( in ProtocolDefinitionBuilder builder )
        {
            builder.TryGetHostMessageTypeForHeader( m_HeaderTypeProvider.deviceWakeup, out MessageType sendMessageType );

            builder.TryGetDeviceMessageTypeForHeader( m_HeaderTypeProvider.deviceInfo, out MessageType receiveMessageType0 );
            builder.TryGetDeviceMessageTypeForHeader( m_HeaderTypeProvider.toolInfo, out MessageType receiveMessageType1 );

            // Both device replies go into one indeterminate pattern rather than two separate
            // send-receive patterns, so either one counts as the answer to the same wakeup.
            builder.AddUsagePattern(
                UsagePattern.IndeterminateSendReceive( sendMessageType, new[] { receiveMessageType0, receiveMessageType1 }, s_Tags )
            );
        }

        /// <summary>
        /// The explicit interface member forwards to the public Generate, so a call through the
        /// interface and a direct call do the same work.
        /// </summary>
        void IProtocolDefinitionGenerator.Generate( in ProtocolDefinitionBuilder builder ) => Generate( in builder );
    }
}
