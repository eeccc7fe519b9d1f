/*
 * Supplies the discovery headers. Wakeup is reused from the given provider, while device info
 * (named DEVICE_ID) and tool info (named TOOL_ID) are created here. They are tagged DISCOVERY plus
 * CONTROLLER or TOOL respectively. Implementing both handshake interfaces lets one instance seed
 * both the controller and the tool header providers.
 */
using System.Collections.Generic;

namespace Valvalix.HardwareAPI.Protocol
{
    public class DiscoveryHeaderTypeProvider : IDiscoveryHeaderTypeProvider, IControllerHandshakeHeaderTypeProvider, IWakeupHeaderTypeProvider, IToolHandshakeHeaderTypeProvider
    {
        static readonly IReadOnlyList<string> s_DeviceTags = (new List<string> { "DISCOVERY", "CONTROLLER" }).AsReadOnly();
        static readonly IReadOnlyList<string> s_ToolTags = (new List<string> { "DISCOVERY", "TOOL" }).AsReadOnly();

        public HeaderType deviceWakeup { get; }
        public HeaderType deviceInfo { get; }
        public HeaderType toolInfo { get; }

        public DiscoveryHeaderTypeProvider(IWakeupHeaderTypeProvider headerTypeProvider)
        {
            deviceWakeup = headerTypeProvider.deviceWakeup;
            deviceInfo = new HeaderType("DEVICE_ID", 11, s_DeviceTags);
            toolInfo = new HeaderType("TOOL_ID", 208, s_ToolTags);
        }
    }
}
