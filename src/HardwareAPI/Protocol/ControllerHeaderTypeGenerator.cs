/*
 * Lists the twelve controller headers by reading them from the wrapped provider: wakeup and device
 * info first, then orientation and the three status headers, then the two sim groups.
 * GenerateHeaderTypes is an iterator, so the provider's properties are read only as the sequence
 * is enumerated, not when the generator is constructed.
 */
using System.Collections.Generic;

namespace Valvalix.HardwareAPI.Protocol
{
    public class ControllerHeaderTypeGenerator : HeaderTypeGenerator<IControllerHeaderTypeProvider>
    {
        public ControllerHeaderTypeGenerator(in IControllerHeaderTypeProvider headerTypeProvider) : base(in headerTypeProvider) { }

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
        }
    }
}
