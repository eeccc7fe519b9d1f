/*
 * Decodes a 3-byte handle error response: a little-endian 16-bit device id, then a one-byte error
 * code.
 */
using System.IO;
using Valvalix.HardwareAPI.Runtime;
using Valvalix.HardwareAPI.Protocol;

namespace Valvalix.HardwareAPI.Runtime.Generated
{
    public class HandleErrorResponseReader : IMessageReader<HandleErrorResponse>, IMessageReader
    {
        HandleErrorResponse m_Data;
        public HandleErrorResponse data { get => m_Data; }

        public void Read(in BinaryReader reader, out HandleErrorResponse data)
        {
            data.deviceId = reader.ReadUInt16();
            // The code is stored raw; it is not mapped to named errors here.
            data.errorCode = reader.ReadByte();
        }

        public void Read(in BinaryReader reader)
        {
            Read(reader, out m_Data);
        }
    }
}
