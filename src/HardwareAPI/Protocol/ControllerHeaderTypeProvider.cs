/*
 * Builds the controller's header set. The wakeup and device-info headers are reused from a
 * handshake provider, while the other ten are created here with fixed names and numeric ids, all
 * tagged CONTROLLER. FullHeaderTypeProvider adds nothing to CombinedHeaderTypeProvider except the
 * IFullHeaderTypeProvider interface, which lets a combined controller-and-tool provider feed
 * FullHeaderTypeGenerator.
 */
using System.Collections.Generic;

namespace Valvalix.HardwareAPI.Protocol
{
    public class ControllerHeaderTypeProvider : IControllerHeaderTypeProvider, IControllerHandshakeHeaderTypeProvider, IWakeupHeaderTypeProvider
    {
        /// <summary>
        /// One read-only tag list serves every header this class creates, so all instances refer to
        /// the same list.
        /// </summary>
        static readonly IReadOnlyList<string> s_Tags = (new List<string> { "CONTROLLER" }).AsReadOnly();

        public HeaderType deviceWakeup { get; }
        public HeaderType deviceInfo { get; }

        public HeaderType deviceOrientation { get; }
        public HeaderType statusCurrent { get; }
        public HeaderType statusTemperature { get; }
        public HeaderType statusPower { get; }

        public HeaderType sim1Torque { get; }
        public HeaderType sim1Angle { get; }
        public HeaderType sim1State { get; }

        public HeaderType sim2Force { get; }
        public HeaderType sim2Position { get; }
        public HeaderType sim2State { get; }

        public ControllerHeaderTypeProvider(IControllerHandshakeHeaderTypeProvider headerTypeProvider)
        {
            // Copying these two from the handshake provider keeps the controller set on the same
            // header instances as that provider, for example a DiscoveryHeaderTypeProvider.
            deviceWakeup = headerTypeProvider.deviceWakeup;
            deviceInfo = headerTypeProvider.deviceInfo;
            // Each construction creates new HeaderType instances for these ten headers, so two
            // separately built providers do not share them.
            deviceOrientation = new HeaderType("DEVICE_ORIENTATION", 12, s_Tags);
            statusPower = new HeaderType("POWER_STATUS", 172, s_Tags);
            statusTemperature = new HeaderType("TEMPERATURE_STATUS", 170, s_Tags);
            statusCurrent = new HeaderType("CURRENT_STATUS", 171, s_Tags);

            sim1Torque = new HeaderType("JOINT_TORQUES", 26, s_Tags);
            sim1State = new HeaderType("JOINT_STATES", 27, s_Tags);
            sim1Angle = new HeaderType("JOINT_ANGLES", 28, s_Tags);

            sim2Force = new HeaderType("END_EFFECTOR_FORCE", 42, s_Tags);
            sim2State = new HeaderType("END_EFFECTOR_STATE", 43, s_Tags);
            sim2Position = new HeaderType("END_EFFECTOR_POSITION", 44, s_Tags);
        }
    }

    public class FullHeaderTypeProvider : CombinedHeaderTypeProvider, IFullHeaderTypeProvider
    {
        public FullHeaderTypeProvider(IControllerHeaderTypeProvider controllerHeaderTypeProvider,
            IToolHeaderTypeProvider handleHeaderTypeProvider) : base(controllerHeaderTypeProvider,
            handleHeaderTypeProvider)
        { }
    }
}
