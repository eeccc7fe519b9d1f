/*
 * Decodes a device temperature response, a single 4-byte little-endian float.
 */
using System.IO;
using Valvalix.HardwareAPI.Runtime;
using Valvalix.HardwareAPI.Protocol;

namespace Valvalix.HardwareAPI.Runtime.Generated
{
    public class DeviceTemperatureResponseReader : IMessageReader<DeviceTemperatureResponse>, IMessageReader
    {
        DeviceTemperatureResponse m_Data;
        public DeviceTemperatureResponse data { get => m_Data; }

        public void Read(in BinaryReader reader, out DeviceTemperatureResponse data)
        {
            data.temperature = reader.ReadSingle();
        }

        /// <summary>
        /// Because out aliases m_Data, the field is updated in place; if the stream ends early,
        /// ReadSingle throws before assigning and the previous value stays.
        /// </summary>
        public void Read(in BinaryReader reader)
        {
            Read(reader, out m_Data);
        }
    }
}
