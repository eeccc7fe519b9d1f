/*
 * Adds a single device message type, TOOL_INFO, on the provider's tool-info header with the base's
 * tags, which the constructor passes as DISCOVERY and TOOL.
 */
using System.Collections.Generic;

namespace Valvalix.HardwareAPI.Protocol
{
    public class ToolInfoMessageTypeGenerator : MessageTypeGenerator<IToolHandshakeHeaderTypeProvider>
    {
        public ToolInfoMessageTypeGenerator( IToolHandshakeHeaderTypeProvider headerTypeProvider ) : base( headerTypeProvider, "DISCOVERY", "TOOL" ) { }

        protected override IEnumerable<MessageType> GenerateDeviceMessageTypes()
        {
            // The fields are given as name and data-type pairs and keep the order listed.
            // DEVICE_ID is the only 16-bit field; the other four are 8-bit.
            yield return new MessageType(
                "TOOL_INFO",
                m_HeaderTypeProvider.toolInfo,
                m_Tags,
                fields: new []
                {
                    ( "HANDLE_DATA_REMAINING", MessageDataType.UINT_8 ),
                    ( "DEVICE_ID", MessageDataType.UINT_16 ),
                    ( "DEVICE_MODEL_NUMBER", MessageDataType.UINT_8 ),
                    ( "DEVICE_HARDWARE_VERSION", MessageDataType.UINT_8 ),
                    ( "DEVICE_FIRMWARE_VERSION", MessageDataType.UINT_8 )
                }
            );
        }
    }
}
