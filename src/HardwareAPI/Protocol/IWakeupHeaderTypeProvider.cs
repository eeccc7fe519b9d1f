namespace Valvalix.HardwareAPI.Protocol
{
    /// <summary>
    /// Provides the wakeup message type.
    /// </summary>
    public interface IWakeupHeaderTypeProvider
    {
        /// <summary>
        /// Common wakeup message, host to device, unicast, (<see cref="MessageClass.KIND_SET"/> and <see cref="MessageTypeGroup.INSTANCE_SYSTEM"/>).
        /// </summary>
        HeaderType deviceWakeup { get; }
    }
}
