namespace Valvalix.HardwareAPI.Protocol
{
    /// <summary>
    /// Provides common messages businesses can use to build handshake and communication procedures for a <see cref="Controller"/>. Useful when defining custom handshakes for non-standard cases.
    /// </summary>
    public interface IControllerHeaderTypeProvider : IControllerHandshakeHeaderTypeProvider
    {
        /// <summary>
        /// Multicast message containing the device orientation.
        /// </summary> 
        HeaderType deviceOrientation { get; }
        
        /// <summary>
        /// Multicast message containing the status of each motor.
        /// </summary>
        HeaderType statusCurrent { get; }
        /// <summary>
        /// Multicast message containing the temperature of each motor and other electronics.
        /// </summary>
        HeaderType statusTemperature { get; }
        /// <summary>
        /// Multicast message containing the power state of each motor.
        /// </summary> 
        HeaderType statusPower { get; }
        
        /// <summary>
        /// Multicast message containing the torque of each motor.
        /// </summary> 
        HeaderType sim1Torque { get; }
        /// <summary>
        /// Multicast message containing the angle of each encoder.
        /// </summary> 
        HeaderType sim1Angle { get; }
        /// <summary>
        /// Multicast message containing the raw state of each encoder.
        /// </summary>
        HeaderType sim1State { get; }
        
        /// <summary>
        /// Multicast message containing the movable weight connected to the exoskeleton's shoulder assembly.
        /// </summary> 
        HeaderType sim2Force { get; }
        /// <summary>
        /// Multicast message containing the invariant weight connected to the exoskeleton's forearm.
        /// </summary> 
        HeaderType sim2Position { get; }
        /// <summary>
        /// Multicast message containing the raw state of each sensor responsible for providing position.
        /// </summary>
        HeaderType sim2State { get; }
    }
}
