/*
 * Supplies the wakeup header type, named DEVICE_WAKEUP with code 10 and tagged DISCOVERY,
 * CONTROLLER and TOOL. It is created once per provider instance, and all instances share the same
 * read-only tag list.
 */
using System.Collections.Generic;

namespace Valvalix.HardwareAPI.Protocol
{
    public class WakeupHeaderTypeProvider : IWakeupHeaderTypeProvider
    {
        private static readonly IReadOnlyList<string> s_Tags =
            new List<string>() { "DISCOVERY", "CONTROLLER", "TOOL" }.AsReadOnly();

        /// <inheritdoc />
        public HeaderType deviceWakeup { get; }

        public WakeupHeaderTypeProvider()
        {
            deviceWakeup = new HeaderType( "DEVICE_WAKEUP", 10, s_Tags );
        }
    }
}
