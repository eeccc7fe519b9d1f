/*
 * Presents one object that answers both controller and tool header queries by forwarding each
 * property to one of two wrapped providers. Every property is expression-bodied, so each read goes
 * to the wrapped provider at that moment; no value is copied at construction. deviceWakeup and
 * deviceInfo come from the controller provider, even though the tool provider also exposes a
 * deviceWakeup.
 */
namespace Valvalix.HardwareAPI.Protocol
{
    public class CombinedHeaderTypeProvider : IControllerHeaderTypeProvider, IControllerHandshakeHeaderTypeProvider,
        IWakeupHeaderTypeProvider, IToolHeaderTypeProvider, IToolHandshakeHeaderTypeProvider
    {
        /// <summary>
        /// Source of the controller, wakeup and device-info headers; set once in the constructor.
        /// </summary>
        readonly IControllerHeaderTypeProvider m_ControllerHeaderTypeProvider;
        /// <summary>
        /// Source of the four tool headers, including toolInfo.
        /// </summary>
        readonly IToolHeaderTypeProvider m_HandleHeaderTypeProvider;

        public HeaderType deviceOrientation => m_ControllerHeaderTypeProvider.deviceOrientation;
        public HeaderType statusCurrent => m_ControllerHeaderTypeProvider.statusCurrent;
        public HeaderType statusTemperature => m_ControllerHeaderTypeProvider.statusTemperature;
        public HeaderType statusPower => m_ControllerHeaderTypeProvider.statusPower;

        public HeaderType sim1Torque => m_ControllerHeaderTypeProvider.sim1Torque;
        public HeaderType sim1Angle => m_ControllerHeaderTypeProvider.sim1Angle;
        public HeaderType sim1State => m_ControllerHeaderTypeProvider.sim1State;

        public HeaderType sim2Force => m_ControllerHeaderTypeProvider.sim2Force;
        public HeaderType sim2Position => m_ControllerHeaderTypeProvider.sim2Position;
        public HeaderType sim2State => m_ControllerHeaderTypeProvider.sim2State;


        public HeaderType deviceInfo => m_ControllerHeaderTypeProvider.deviceInfo;
        public HeaderType deviceWakeup => m_ControllerHeaderTypeProvider.deviceWakeup;

        public HeaderType toolError => m_HandleHeaderTypeProvider.toolError;

        public HeaderType toolState => m_HandleHeaderTypeProvider.toolState;

        public HeaderType toolStatus => m_HandleHeaderTypeProvider.toolStatus;

        public HeaderType toolInfo => m_HandleHeaderTypeProvider.toolInfo;


        public CombinedHeaderTypeProvider(IControllerHeaderTypeProvider controllerHeaderTypeProvider,
            IToolHeaderTypeProvider handleHeaderTypeProvider)
        {
            // Neither argument is checked here, so a null provider shows up only when one of its
            // forwarded properties is first read.
            m_ControllerHeaderTypeProvider = controllerHeaderTypeProvider;
            m_HandleHeaderTypeProvider = handleHeaderTypeProvider;
        }
    }
}
