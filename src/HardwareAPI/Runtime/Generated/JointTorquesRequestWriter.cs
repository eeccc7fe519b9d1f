/*
 * Encodes a joint torques request as the three motor torques, motor 1 first, with no header or
 * count.
 */
using System.IO;
using Valvalix.HardwareAPI.Runtime;
using Valvalix.HardwareAPI.Protocol;

namespace Valvalix.HardwareAPI.Runtime.Generated
{
    public class JointTorquesRequestWriter : IMessageWriter<JointTorquesRequest>, IMessageWriter
    {
        public JointTorquesRequest data { get; set; }

        public void Write(in BinaryWriter writer, in JointTorquesRequest data)
        {
            // Each value uses the BinaryWriter overload for its field's type.
            writer.Write(data.motor1Torque);
            writer.Write(data.motor2Torque);
            writer.Write(data.motor3Torque);
        }

        public void Write(in BinaryWriter writer)
        {
            Write(writer, data);
        }
    }
}
