using System.IO;

namespace Valvalix.HardwareAPI.Protocol
{
    /// <summary>
    /// Reads a <see cref="ProtocolDefinition"/> from a stream.
    /// </summary>
    public interface IProtocolDefinitionReader
    {
        ProtocolDefinition Read(in Stream stream);
    }
}
