using System.IO;

namespace Valvalix.HardwareAPI.Protocol
{
    /// <summary>
    /// Writes a <see cref="ProtocolDefinition"/> to a stream.
    /// </summary>
    public interface IProtocolDefinitionWriter
    {
        void Write(in ProtocolDefinition protocol, in Stream stream);
    }
}
