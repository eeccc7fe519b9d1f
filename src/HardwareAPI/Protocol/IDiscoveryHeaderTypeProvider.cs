namespace Valvalix.HardwareAPI.Protocol
{
    /// <summary>
    /// Provides the discovery headers: the wakeup and the controller and tool identification headers.
    /// </summary>
    public interface IDiscoveryHeaderTypeProvider : IControllerHandshakeHeaderTypeProvider, IToolHandshakeHeaderTypeProvider
    {
    }
}
