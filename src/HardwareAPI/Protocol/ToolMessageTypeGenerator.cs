/*
 * Defines the tool message types for both sides. Host TOOL_ERROR carries only a device id, while
 * device TOOL_ERROR adds an error code. The host side also has TOOL_STATE and the device side
 * TOOL_STATUS; both end with a UINT_8_DATA_LENGTH_SPECIFIER field followed by variable-length user
 * data. Device-side types are tagged TOOL and DISCOVERY inline instead of using m_Tags, which
 * holds only TOOL.
 */
using System.Collections.Generic;

namespace Valvalix.HardwareAPI.Protocol
{
    public class ToolMessageTypeGenerator : MessageTypeGenerator<IToolHeaderTypeProvider>
    {
        public ToolMessageTypeGenerator(IToolHeaderTypeProvider headerTypeProvider) : base(headerTypeProvider, new[] { "TOOL" }) { }

        protected override IEnumerable<MessageType> GenerateHostMessageTypes()
        {
            yield return new MessageType("TOOL_ERROR", m_HeaderTypeProvider.toolError, m_Tags, new[]
            {
                (name: "DEVICE_ID", type: MessageDataType.UINT_16)
            });

            // USER_DATA_LENGTH sits immediately before USER_DATA, and that pair closes the field
            // list.
            yield return new MessageType("TOOL_STATE", m_HeaderTypeProvider.toolState, m_Tags, new[]
            {
                (name: "DEVICE_ID", type: MessageDataType.UINT_16),
                (name: "USER_DATA_LENGTH", type: MessageDataType.UINT_8_DATA_LENGTH_SPECIFIER),
                (name: "USER_DATA", type: MessageDataType.VARIABLE_LENGTH_DATA)
            });
        }

        protected override IEnumerable<MessageType> GenerateDeviceMessageTypes()
        {
            yield return new MessageType("TOOL_ERROR", m_HeaderTypeProvider.toolError, new[] { "TOOL", "DISCOVERY" }, new[]
            {
                (name: "DEVICE_ID", type: MessageDataType.UINT_16),
                (name: "ERROR_CODE", type: MessageDataType.UINT_8)
            });

            // The fixed fields come first (id, two UINT_8 values and four orientation floats),
            // then the length-prefixed user data last.
            yield return new MessageType("TOOL_STATUS", m_HeaderTypeProvider.toolStatus, new[] { "TOOL", "DISCOVERY" }, new[]
            {
                (name: "DEVICE_ID", type: MessageDataType.UINT_16),
                (name: "ERROR_FLAG", type: MessageDataType.UINT_8),
                (name: "HALL_EFFECT_SENSOR_LEVEL", type: MessageDataType.UINT_8),

                (name: "ORIENTATION_X", type: MessageDataType.FLOAT_32),
                (name: "ORIENTATION_Y", type: MessageDataType.FLOAT_32),
                (name: "ORIENTATION_Z", type: MessageDataType.FLOAT_32),
                (name: "ORIENTATION_W", type: MessageDataType.FLOAT_32),

                (name: "USER_DATA_LENGTH", type: MessageDataType.UINT_8_DATA_LENGTH_SPECIFIER),
                (name: "USER_DATA", type: MessageDataType.VARIABLE_LENGTH_DATA)
            });
        }
    }
}
