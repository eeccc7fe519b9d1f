/*
 * Lists the tool headers (wakeup, tool info, then state, status and error), read from the provider
 * as the sequence is enumerated. Wakeup appears here as well as in the controller and discovery
 * lists.
 */
using System.Collections.Generic;

namespace Valvalix.HardwareAPI.Protocol
{
    public class ToolHeaderTypeGenerator : HeaderTypeGenerator<IToolHeaderTypeProvider>
    {
        public ToolHeaderTypeGenerator(in IToolHeaderTypeProvider headerTypeProvider) : base(in headerTypeProvider) { }

        protected override IEnumerable<HeaderType> GenerateHeaderTypes()
        {
            yield return m_HeaderTypeProvider.deviceWakeup;
            yield return m_HeaderTypeProvider.toolInfo;
            yield return m_HeaderTypeProvider.toolState;
            yield return m_HeaderTypeProvider.toolStatus;
            yield return m_HeaderTypeProvider.toolError;
        }
    }
}
