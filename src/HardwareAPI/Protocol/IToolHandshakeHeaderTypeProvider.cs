namespace Valvalix.HardwareAPI.Protocol
{
    /// <summary>
    /// Provides handshake message types (include both <see cref="IWakeupHeaderTypeProvider"/> and <see cref="IToolHandshakeHeaderTypeProvider"/>).
    /// </summary>
    public interface IToolHandshakeHeaderTypeProvider : IWakeupHeaderTypeProvider
    {
        /// <summary>
        /// Multicast message containing the device information, device to host (<see cref="MessageClass.KIND_STATUS"/> and <see cref="MessageTypeGroup.INSTANCE_FREQUENCY_HANDSHAKE"/>).
        /// </summary>
        HeaderType toolInfo { get; }
    }
}
