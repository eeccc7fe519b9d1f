/*
 * Decodes a device power response, a single byte copied into powerStatus without interpretation.
 */
using System.IO;
using Valvalix.HardwareAPI.Runtime;
using Valvalix.HardwareAPI.Protocol;

namespace Valvalix.HardwareAPI.Runtime.Generated
{
    public class DevicePowerResponseReader : IMessageReader<DevicePowerResponse>, IMessageReader
    {
        DevicePowerResponse m_Data;
        public DevicePowerResponse data { get => m_Data; }

        public void Read(in BinaryReader reader, out DevicePowerResponse data)
        {
            data.powerStatus = reader.ReadByte();
        }

        /// <summary>
        /// Reads straight into m_Data, so data reflects the most recent message read.
        /// </summary>
        public void Read(in BinaryReader reader)
        {
            Read(reader, out m_Data);
        }
    }
}
