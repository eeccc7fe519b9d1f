/*
 * Builds the tool header set. Wakeup and tool info are reused from a handshake provider such as
 * the discovery provider, while the error, state and status headers are created here with fixed
 * ids and the TOOL tag. All instances share one read-only tag list.
 */
using System.Collections.Generic;

namespace Valvalix.HardwareAPI.Protocol
{
    public class ToolHeaderTypeProvider : IToolHeaderTypeProvider, IToolHandshakeHeaderTypeProvider, IWakeupHeaderTypeProvider
    {
        static readonly IReadOnlyList<string> s_Tags = (new List<string> { "TOOL" }).AsReadOnly();

        public HeaderType deviceWakeup { get; }
        public HeaderType toolInfo { get; }
        public HeaderType toolError { get; }
        public HeaderType toolState { get; }
        public HeaderType toolStatus { get; }

        public ToolHeaderTypeProvider(IToolHandshakeHeaderTypeProvider headerTypeProvider)
        {
            deviceWakeup = headerTypeProvider.deviceWakeup;
            toolInfo = headerTypeProvider.toolInfo;
            toolError = new HeaderType("TOOL_ERROR", 223, s_Tags);
            toolState = new HeaderType("TOOL_STATE", 219, s_Tags);
            toolStatus = new HeaderType("TOOL_STATUS", 218, s_Tags);
        }
    }
}
