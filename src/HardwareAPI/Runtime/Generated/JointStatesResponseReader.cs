/*
 * Decodes a joint states response of six little-endian floats (24 bytes): three encoder angles,
 * then three encoder velocities.
 */
using System.IO;
using Valvalix.HardwareAPI.Runtime;
using Valvalix.HardwareAPI.Protocol;

namespace Valvalix.HardwareAPI.Runtime.Generated
{
    public class JointStatesResponseReader : IMessageReader<JointStatesResponse>, IMessageReader
    {
        JointStatesResponse m_Data;
        public JointStatesResponse data { get => m_Data; }

        public void Read(in BinaryReader reader, out JointStatesResponse data)
        {
            data.encoder1Angle = reader.ReadSingle();
            data.encoder2Angle = reader.ReadSingle();
            data.encoder3Angle = reader.ReadSingle();
            // The velocities follow all three angles, starting at byte 12, rather than being
            // paired with each encoder's angle.
            data.encoder1Velocity = reader.ReadSingle();
            data.encoder2Velocity = reader.ReadSingle();
            data.encoder3Velocity = reader.ReadSingle();
        }

        public void Read(in BinaryReader reader)
        {
            Read(reader, out m_Data);
        }
    }
}
