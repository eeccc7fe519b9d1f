namespace Valvalix.HardwareAPI.Protocol
{
    /// <summary>
    /// Provides information about the layout the temperature sensors, used to disambiguate messages.
    /// </summary>
    public enum TemperatureSensorLayout
    {
        /// <summary>
        /// In this configuration, each motor has its own temperature sensor, and thus the provided data size is <see cref="ControllerParameters.motorCount"/>.
        /// </summary>
        PER_MOTOR,

        /// <summary>
        /// In this configuration, the temperature sensors are grouped, and thus there is only one sensor for multiple motors, and thus the provided data size is 1.
        /// </summary>
        PER_DEVICE,
    }
}
