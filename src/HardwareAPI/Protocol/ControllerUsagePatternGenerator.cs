/*
 * Registers request-and-reply usage patterns for the controller. It looks up message types already
 * added to the builder by header and pairs each host type with a device type. The message type
 * generators for these headers therefore have to run against the same builder first. Both sim1
 * host messages share the single sim1State device reply, both sim2 host messages share the
 * sim2State reply, and each of the four status headers pairs its own host and device types.
 */
namespace Valvalix.HardwareAPI.Protocol
{
    public class ControllerUsagePatternGenerator : IProtocolDefinitionGenerator
    {
        static readonly string[] s_Tags = { "CONTROLLER" };

        /// <summary>
        /// Assigned only in the constructor.
        /// </summary>
        IControllerHeaderTypeProvider m_HeaderTypeProvider;

        public ControllerUsagePatternGenerator(IControllerHeaderTypeProvider headerTypeProvider)
        {
            m_HeaderTypeProvider = headerTypeProvider;
        }

        public void Generate(in ProtocolDefinitionBuilder builder)
        {
            builder.TryGetHostMessageTypeForHeader(m_HeaderTypeProvider.deviceWakeup, out MessageType hostWakeup);
            builder.TryGetDeviceMessageTypeForHeader(m_HeaderTypeProvider.deviceInfo, out MessageType deviceInfo);

            builder.AddUsagePattern(UsagePattern.SendReceive(hostWakeup, deviceInfo, s_Tags));

            builder.TryGetHostMessageTypeForHeader(m_HeaderTypeProvider.sim1Torque, out MessageType sim1LeftTorque);
            // sim1Angle's host type is held in sim1RightTorque and is paired with the same device
            // reply as sim1Torque.
            builder.TryGetHostMessageTypeForHeader(m_HeaderTypeProvider.sim1Angle, out MessageType sim1RightTorque);
            builder.TryGetDeviceMessageTypeForHeader(m_HeaderTypeProvider.sim1State, out MessageType simOneOutput);

            builder.AddUsagePattern(UsagePattern.SendReceive(sim1LeftTorque, simOneOutput, s_Tags));
            builder.AddUsagePattern(UsagePattern.SendReceive(sim1RightTorque, simOneOutput, s_Tags));

            builder.TryGetHostMessageTypeForHeader(m_HeaderTypeProvider.sim2Force, out MessageType sim2Force);
            builder.TryGetHostMessageTypeForHeader(m_HeaderTypeProvider.sim2Position, out MessageType sim2Position);
            builder.TryGetDeviceMessageTypeForHeader(m_HeaderTypeProvider.sim2State, out MessageType simTwoOutput);

            builder.AddUsagePattern(UsagePattern.SendReceive(sim2Force, simTwoOutput, s_Tags));
            builder.AddUsagePattern(UsagePattern.SendReceive(sim2Position, simTwoOutput, s_Tags));

            builder.TryGetHostMessageTypeForHeader(m_HeaderTypeProvider.deviceOrientation, out MessageType hostOrientation);
            builder.TryGetHostMessageTypeForHeader(m_HeaderTypeProvider.statusPower, out MessageType hostPower);
            // This resolves to whichever temperature message the controller generator produced for
            // the configured layout, since both variants use statusTemperature.
            builder.TryGetHostMessageTypeForHeader(m_HeaderTypeProvider.statusTemperature, out MessageType hostTemperature);
            builder.TryGetHostMessageTypeForHeader(m_HeaderTypeProvider.statusCurrent, out MessageType hostCurrent);

            builder.TryGetDeviceMessageTypeForHeader(m_HeaderTypeProvider.deviceOrientation, out MessageType deviceOrientation);
            builder.TryGetDeviceMessageTypeForHeader(m_HeaderTypeProvider.statusPower, out MessageType devicePower);
            builder.TryGetDeviceMessageTypeForHeader(m_HeaderTypeProvider.statusTemperature, out MessageType deviceTemperature);
            builder.TryGetDeviceMessageTypeForHeader(m_HeaderTypeProvider.statusCurrent, out MessageType deviceCurrent);

            builder.AddUsagePattern(UsagePattern.SendReceive(hostOrientation, deviceOrientation, s_Tags));
            builder.AddUsagePattern(UsagePattern.SendReceive(hostPower, devicePower, s_Tags));
            builder.AddUsagePattern(UsagePattern.SendReceive(hostTemperature, deviceTemperature, s_Tags));
            builder.AddUsagePattern(UsagePattern.SendReceive(hostCurrent, deviceCurrent, s_Tags));
        }

        /// <summary>
        /// Explicit interface implementation that forwards to the public Generate, so calls through
        /// the interface and through the class run the same code.
        /// </summary>
        void IProtocolDefinitionGenerator.Generate(in ProtocolDefinitionBuilder builder) => Generate(in builder);
    }
}
