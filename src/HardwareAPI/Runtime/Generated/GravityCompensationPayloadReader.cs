/*
 * Decodes a gravity compensation payload, 5 bytes in all: a one-byte flag, then a 4-byte float
 * scale.
 */
using System.IO;
using Valvalix.HardwareAPI.Runtime;
using Valvalix.HardwareAPI.Protocol;

namespace Valvalix.HardwareAPI.Runtime.Generated
{
    public class GravityCompensationPayloadReader : IMessageReader<GravityCompensationPayload>, IMessageReader
    {
        GravityCompensationPayload m_Data;
        public GravityCompensationPayload data { get => m_Data; }

        public void Read(in BinaryReader reader, out GravityCompensationPayload data)
        {
            // ReadBoolean treats any nonzero byte as true, so a byte of 2 reads as enabled.
            data.enabled = reader.ReadBoolean();
            data.gravityScaleFactor = reader.ReadSingle();
        }

        public void Read(in BinaryReader reader)
        {
            Read(reader, out m_Data);
        }
    }
}
