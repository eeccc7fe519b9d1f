/*
 * Decodes an extended firmware version response into a Guid, using the same layout as the extended
 * device id response.
 */
using System;
using System.IO;
using Valvalix.HardwareAPI.Runtime;
using Valvalix.HardwareAPI.Protocol;

namespace Valvalix.HardwareAPI.Runtime.Generated
{
    public class FirmwareVersionExtResponseReader : IMessageReader<FirmwareVersionExtResponse>, IMessageReader
    {
        FirmwareVersionExtResponse m_Data;
        public FirmwareVersionExtResponse data { get => m_Data; }

        public void Read(in BinaryReader reader, out FirmwareVersionExtResponse data)
        {
            // This leading byte is skipped and goes into no field.
            reader.ReadByte();
            // Exactly 16 more bytes are needed for the Guid constructor.
            data.firmwareVersionId = new Guid(reader.ReadBytes(16));
        }

        public void Read(in BinaryReader reader)
        {
            Read(reader, out m_Data);
        }
    }
}
