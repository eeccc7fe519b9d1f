using System;

namespace Valvalix.HardwareAPI.Runtime
{
    /// <summary>
    /// A bus that exchanges messages with one device over a stream.
    /// </summary>
    public interface IMessageBus : IDisposable
    {
    }
}
