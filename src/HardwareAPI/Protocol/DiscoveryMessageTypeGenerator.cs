/*
 * Adds a single host message type, DEVICE_WAKEUP, built on the provider's wakeup header and given
 * the base's tags, which the constructor passes as DISCOVERY, CONTROLLER and HANDLE.
 */
using System.Collections.Generic;

namespace Valvalix.HardwareAPI.Protocol
{
    public class DiscoveryMessageTypeGenerator : MessageTypeGenerator<IWakeupHeaderTypeProvider>
    {
        public DiscoveryMessageTypeGenerator( IWakeupHeaderTypeProvider headerTypeProvider ) : base( headerTypeProvider, "DISCOVERY", "CONTROLLER", "HANDLE" ) { }

        protected override IEnumerable<MessageType> GenerateHostMessageTypes()
        {
            yield return new MessageType( "DEVICE_WAKEUP", m_HeaderTypeProvider.deviceWakeup, m_Tags );
        }
    }
}
