/*
 * Decodes a 6-byte handle info response: a one-byte remaining count, a 16-bit device id, then the
 * model, hardware and firmware version bytes.
 */
using System.IO;
using Valvalix.HardwareAPI.Runtime;
using Valvalix.HardwareAPI.Protocol;

namespace Valvalix.HardwareAPI.Runtime.Generated
{
    public class HandleInfoResponseReader : IMessageReader<HandleInfoResponse>, IMessageReader
    {
        HandleInfoResponse m_Data;
        public HandleInfoResponse data { get => m_Data; }

        public void Read(in BinaryReader reader, out HandleInfoResponse data)
        {
            // Unlike the device info response, this byte comes before the device id, so the id
            // starts at byte 1.
            data.toolDataRemaining = reader.ReadByte();
            data.deviceId = reader.ReadUInt16();
            data.deviceModelNumber = reader.ReadByte();
            data.deviceHardwareVersion = reader.ReadByte();
            data.deviceFirmwareVersion = reader.ReadByte();
        }

        public void Read(in BinaryReader reader)
        {
            Read(reader, out m_Data);
        }
    }
}
