namespace Valvalix.HardwareAPI.Protocol
{
    /// <summary>
    /// Provides common messages businesses can use to build handshake and communication procedures for <see cref="Tool"/>. Useful when defining custom handshakes for non-standard cases.
    /// </summary>
    public interface IToolHeaderTypeProvider : IToolHandshakeHeaderTypeProvider
    {
        /// <summary>
        /// Multicast message containing the tool error
        /// For more information, see <see cref="ToolErrorConstants"/>.
        /// </summary> 
        HeaderType toolError { get; }
        /// <summary>
        /// Multicast message containing the tool state
        /// For more information, see <see cref="ToolStateConstants"/>.
        /// </summary>
        HeaderType toolState { get; }
        /// <summary>
        /// Multicast message containing the tool status
        /// For more information, see <see cref="ToolStatusConstants"/>.
        /// </summary>
        HeaderType toolStatus { get; }
    }
}
