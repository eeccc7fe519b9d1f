namespace Valvalix.HardwareAPI.Protocol
{
    /// <summary>
    /// Represents optional controller specific communication configuration.
    /// </summary>
    public struct ControllerParameters
    {
        /// <summary>
        /// Determines if the communication is supposed to contain an additional error byte.
        /// The error byte will be sent in the <see cref="IControllerHeaderTypeProvider.deviceInfo"/> handshake message as data sent from the <see cref="Controller"/> itself, but not provided directly by one of the tags (<see cref="CommunicationType.DataSentByDevice"/>).
        /// </summary>
        public bool? errorByte;
        
        /// <summary>
        /// Determines the layout of the status tags (<see cref="CommunicationType.DataSentByDevice"/>) related to temperature.
        /// </summary>
        public TemperatureSensorLayout? temperatureSensorLayout;
        
        /// <summary>
        /// Determines the number of motors. The number of data packets in message types that contain per motor information must match this value.
        /// </summary>
        public int? motorCount;
        
        /// <summary>
        /// Determines the number of encoders.
        /// </summary>
        public int? encoderCount;
        
        /// <summary>
        /// Determines ordering of the encoder data within a single data block representing all encoders.
        /// </summary>
        public string[] encoderElements;
    }
}
