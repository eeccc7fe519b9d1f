/*
 * Lists every header of a full provider: the twelve controller headers, in the same order as
 * ControllerHeaderTypeGenerator, followed by tool info, state, status and error. With a
 * CombinedHeaderTypeProvider-based provider, the controller headers come from its controller
 * provider and the tool headers from its tool provider. Properties are read only as the sequence
 * is enumerated.
 */
using System.Collections.Generic;

namespace Valvalix.HardwareAPI.Protocol
{
    public class FullHeaderTypeGenerator : HeaderTypeGenerator<IFullHeaderTypeProvider>
    {
        public FullHeaderTypeGenerator(in IFullHeaderTypeProvider headerTypeProvider) : base(in headerTypeProvider) { }

        protected override IEnumerable<HeaderType> GenerateHeaderTypes()
        {
            yield return m_HeaderTypeProvider.deviceWakeup;
            yield return m_HeaderTypeProvider.deviceInfo;
            yield return m_HeaderTypeProvider.deviceOrientation;
            yield return m_HeaderTypeProvider.statusPower;
            yield return m_HeaderTypeProvider.statusTemperature;
            yield return m_HeaderTypeProvider.statusCurrent;
            yield return m_HeaderTypeProvider.sim1Torque;
            yield return m_HeaderTypeProvider.sim1Angle;
            yield return m_HeaderTypeProvider.sim1State;
            yield return m_HeaderTypeProvider.sim2Force;
            yield return m_HeaderTypeProvider.sim2Position;
            yield return m_HeaderTypeProvider.sim2State;
            yield return m_HeaderTypeProvider.toolInfo;
            yield return m_HeaderTypeProvider.toolState;
            yield return m_HeaderTypeProvider.toolStatus;
            yield return m_HeaderTypeProvider.toolError;
        }
    }
}
