/*
 * Registers four usage patterns for tools, all tagged TOOL, from message types already in the
 * builder. They are: a wakeup answered by tool info, a tool-error request answered by a tool-error
 * reply, a tool-state message sent with no reply, and tool-status messages received without a
 * request. The lookups go by header, so the generators that add these message types must run on
 * the builder first.
 */
namespace Valvalix.HardwareAPI.Protocol
{
    public class ToolUsagePatternGenerator : IProtocolDefinitionGenerator
    {
        private static readonly string[] s_Tags = new [] { "TOOL" };

        private IToolHeaderTypeProvider m_HeaderTypeProvider;

        public ToolUsagePatternGenerator( IToolHeaderTypeProvider headerTypeProvider )
        {
            m_HeaderTypeProvider = headerTypeProvider;
        }

        public void Generate( in ProtocolDefinitionBuilder builder )
        {
            builder.TryGetHostMessageTypeForHeader( m_HeaderTypeProvider.deviceWakeup, out MessageType sendMessageType0 );
            builder.TryGetDeviceMessageTypeForHeader( m_HeaderTypeProvider.toolInfo, out MessageType receiveMessageType0 );

            builder.AddUsagePattern(
                UsagePattern.SendReceive( sendMessageType0, receiveMessageType0, s_Tags )
            );

            // The same toolError header is looked up on both sides. Host and device message types
            // are separate lookups, so one header can name a message in each direction.
            builder.TryGetHostMessageTypeForHeader( m_HeaderTypeProvider.toolError, out MessageType sendMessageType );
            builder.TryGetDeviceMessageTypeForHeader( m_HeaderTypeProvider.toolError, out MessageType receiveMessageType );

            builder.AddUsagePattern(
                UsagePattern.SendReceive( sendMessageType, receiveMessageType, s_Tags )
            );

            // toolState and toolStatus are different headers, and this pair is not one exchange.
            // Each becomes its own one-sided pattern below.
            builder.TryGetHostMessageTypeForHeader( m_HeaderTypeProvider.toolState, out MessageType sendOnlyMessageType );
            builder.TryGetDeviceMessageTypeForHeader( m_HeaderTypeProvider.toolStatus, out MessageType receiveOnlyMessageType );

            builder.AddUsagePattern(
                UsagePattern.SendOnly( sendOnlyMessageType, s_Tags )
            );

            builder.AddUsagePattern(
                UsagePattern.ArbitraryReceive( receiveOnlyMessageType, s_Tags )
            );
        }

        void IProtocolDefinitionGenerator.Generate( in ProtocolDefinitionBuilder builder ) => Generate( in builder );
    }
}
