/*
 * Defines the single device-side DEVICE_INFO message for the controller handshake, tagged
 * DISCOVERY and CONTROLLER. It accepts any handshake provider, so its header is whichever
 * deviceInfo that provider supplies, such as the discovery or controller one.
 */
using System.Collections.Generic;

namespace Valvalix.HardwareAPI.Protocol
{
    public class ControllerInfoMessageTypeGenerator : MessageTypeGenerator<IControllerHandshakeHeaderTypeProvider>
    {
        public ControllerInfoMessageTypeGenerator(IControllerHandshakeHeaderTypeProvider headerTypeProvider) : base(headerTypeProvider, new[] { "DISCOVERY", "CONTROLLER" }) { }

        protected override IEnumerable<MessageType> GenerateDeviceMessageTypes()
        {
            // Fields are listed in this order: a UINT_16 id, three UINT_8 values, then four
            // FLOAT_32 orientation components.
            yield return new MessageType("DEVICE_INFO", m_HeaderTypeProvider.deviceInfo, m_Tags, new[]
            {
                (name: "DEVICE_ID", type: MessageDataType.UINT_16),
                (name: "DEVICE_MODEL_NUMBER", type: MessageDataType.UINT_8),
                (name: "DEVICE_HARDWARE_VERSION", type: MessageDataType.UINT_8),
                (name: "DEVICE_FIRMWARE_VERSION", type: MessageDataType.UINT_8),

                (name: "ORIENTATION_X", type: MessageDataType.FLOAT_32),
                (name: "ORIENTATION_Y", type: MessageDataType.FLOAT_32),
                (name: "ORIENTATION_Z", type: MessageDataType.FLOAT_32),
                (name: "ORIENTATION_W", type: MessageDataType.FLOAT_32)
            });
        }
    }
}
