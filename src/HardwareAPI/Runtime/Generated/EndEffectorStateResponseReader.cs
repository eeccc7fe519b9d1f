/*
 * Decodes an end effector state response of six little-endian floats (24 bytes): the position
 * first, then the velocity.
 */
using System.IO;
using Valvalix.HardwareAPI.Runtime;
using Valvalix.HardwareAPI.Protocol;

namespace Valvalix.HardwareAPI.Runtime.Generated
{
    public class EndEffectorStateResponseReader : IMessageReader<EndEffectorStateResponse>, IMessageReader
    {
        EndEffectorStateResponse m_Data;
        public EndEffectorStateResponse data { get => m_Data; }

        public void Read(in BinaryReader reader, out EndEffectorStateResponse data)
        {
            data.positionX = reader.ReadSingle();
            data.positionY = reader.ReadSingle();
            data.positionZ = reader.ReadSingle();
            // The velocity starts at byte 12, right after the three position floats.
            data.velocityX = reader.ReadSingle();
            data.velocityY = reader.ReadSingle();
            data.velocityZ = reader.ReadSingle();
        }

        /// <summary>
        /// If ReadSingle throws partway through, earlier fields of m_Data keep their new values,
        /// because out writes straight into the field.
        /// </summary>
        public void Read(in BinaryReader reader)
        {
            Read(reader, out m_Data);
        }
    }
}
