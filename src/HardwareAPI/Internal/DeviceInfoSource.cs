namespace Valvalix.HardwareAPI.Internal
{
    /// <summary>
    /// Where a device's information was read from.
    /// </summary>
    public enum DeviceInfoSource
    {
        /// <summary>
        /// The device's reply to the wakeup request.
        /// </summary>
        Wakeup,

        /// <summary>
        /// The endpoint cache of an earlier session.
        /// </summary>
        Cache,
    }
}
