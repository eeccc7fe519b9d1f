namespace Valvalix.HardwareAPI.Protocol
{
    /// <summary>
    /// Provides every controller and tool header together.
    /// </summary>
    public interface IFullHeaderTypeProvider : IControllerHeaderTypeProvider, IToolHeaderTypeProvider
    {
    }
}
