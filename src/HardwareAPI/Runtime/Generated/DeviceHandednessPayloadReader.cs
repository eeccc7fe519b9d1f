/*
 * Decodes the one-byte device handedness payload; the parameterless Read keeps the result in
 * m_Data for the data property.
 */
using System.IO;
using Valvalix.HardwareAPI.Runtime;
using Valvalix.HardwareAPI.Protocol;

namespace Valvalix.HardwareAPI.Runtime.Generated
{
    public class DeviceHandednessPayloadReader : IMessageReader<DeviceHandednessPayload>, IMessageReader
    {
        DeviceHandednessPayload m_Data;
        public DeviceHandednessPayload data { get => m_Data; }

        public void Read(in BinaryReader reader, out DeviceHandednessPayload data)
        {
            // Any byte value casts to Handedness, including values with no named member.
            data.handedness = (Handedness)reader.ReadByte();
        }

        public void Read(in BinaryReader reader)
        {
            Read(reader, out m_Data);
        }
    }
}
