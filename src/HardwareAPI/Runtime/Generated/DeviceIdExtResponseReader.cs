/*
 * Decodes an extended device id response into a Guid.
 */
using System;
using System.IO;
using Valvalix.HardwareAPI.Runtime;
using Valvalix.HardwareAPI.Protocol;

namespace Valvalix.HardwareAPI.Runtime.Generated
{
    public class DeviceIdExtResponseReader : IMessageReader<DeviceIdExtResponse>, IMessageReader
    {
        DeviceIdExtResponse m_Data;
        public DeviceIdExtResponse data { get => m_Data; }

        public void Read(in BinaryReader reader, out DeviceIdExtResponse data)
        {
            // The first byte is read and discarded, so the Guid starts at the second byte.
            reader.ReadByte();
            // The Guid constructor throws if the stream ends early, because ReadBytes then returns
            // fewer than 16 bytes.
            data.deviceId = new Guid(reader.ReadBytes(16));
        }

        public void Read(in BinaryReader reader)
        {
            Read(reader, out m_Data);
        }
    }
}
