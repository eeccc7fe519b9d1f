/*
 * Encodes a joint angles request as three motor angles in motor 1, 2, 3 order, with no header.
 */
using System.IO;
using Valvalix.HardwareAPI.Runtime;
using Valvalix.HardwareAPI.Protocol;

namespace Valvalix.HardwareAPI.Runtime.Generated
{
    public class JointAnglesRequestWriter : IMessageWriter<JointAnglesRequest>, IMessageWriter
    {
        public JointAnglesRequest data { get; set; }

        public void Write(in BinaryWriter writer, in JointAnglesRequest data)
        {
            writer.Write(data.motor1Angle);
            writer.Write(data.motor2Angle);
            writer.Write(data.motor3Angle);
        }

        public void Write(in BinaryWriter writer)
        {
            // Sends the value most recently assigned to data.
            Write(writer, data);
        }
    }
}
