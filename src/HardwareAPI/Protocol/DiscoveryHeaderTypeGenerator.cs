/*
 * Lists the three discovery headers (wakeup, device info and tool info), read from the provider
 * only as the sequence is enumerated.
 */
using System.Collections.Generic;

namespace Valvalix.HardwareAPI.Protocol
{
    public class DiscoveryHeaderTypeGenerator : HeaderTypeGenerator<IDiscoveryHeaderTypeProvider>
    {
        public DiscoveryHeaderTypeGenerator(in IDiscoveryHeaderTypeProvider headerTypeProvider) : base(in headerTypeProvider) { }

        protected override IEnumerable<HeaderType> GenerateHeaderTypes()
        {
            yield return m_HeaderTypeProvider.deviceWakeup;
            yield return m_HeaderTypeProvider.deviceInfo;
            yield return m_HeaderTypeProvider.toolInfo;
        }
    }
}
