/*
 * Decodes a save config response, a single byte stored as parametersUpdated.
 */
using System.IO;
using Valvalix.HardwareAPI.Runtime;
using Valvalix.HardwareAPI.Protocol;

namespace Valvalix.HardwareAPI.Runtime.Generated
{
    public class SaveConfigResponseReader : IMessageReader<SaveConfigResponse>, IMessageReader
    {
        SaveConfigResponse m_Data;
        public SaveConfigResponse data { get => m_Data; }

        public void Read(in BinaryReader reader, out SaveConfigResponse data)
        {
            // The byte is kept as it is, not turned into a count or flags here.
            data.parametersUpdated = reader.ReadByte();
        }

        public void Read(in BinaryReader reader)
        {
            Read(reader, out m_Data);
        }
    }
}
