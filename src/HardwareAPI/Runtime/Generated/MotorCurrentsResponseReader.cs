/*
 * Decodes a motor currents response of three little-endian floats (12 bytes), one per motor in
 * order 1, 2, 3.
 */
using System.IO;
using Valvalix.HardwareAPI.Runtime;
using Valvalix.HardwareAPI.Protocol;

namespace Valvalix.HardwareAPI.Runtime.Generated
{
    public class MotorCurrentsResponseReader : IMessageReader<MotorCurrentsResponse>, IMessageReader
    {
        MotorCurrentsResponse m_Data;
        public MotorCurrentsResponse data { get => m_Data; }

        public void Read(in BinaryReader reader, out MotorCurrentsResponse data)
        {
            data.motor1Current = reader.ReadSingle();
            data.motor2Current = reader.ReadSingle();
            data.motor3Current = reader.ReadSingle();
        }

        /// <summary>
        /// Updates m_Data in place; the data property returns a copy of it.
        /// </summary>
        public void Read(in BinaryReader reader)
        {
            Read(reader, out m_Data);
        }
    }
}
