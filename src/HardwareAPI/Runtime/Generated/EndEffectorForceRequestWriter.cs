/*
 * Encodes an end effector force request as the X, Y and Z components, in that order.
 */
using System.IO;
using Valvalix.HardwareAPI.Runtime;
using Valvalix.HardwareAPI.Protocol;

namespace Valvalix.HardwareAPI.Runtime.Generated
{
    public class EndEffectorForceRequestWriter : IMessageWriter<EndEffectorForceRequest>, IMessageWriter
    {
        public EndEffectorForceRequest data { get; set; }

        public void Write(in BinaryWriter writer, in EndEffectorForceRequest data)
        {
            // Each value uses the BinaryWriter overload for its field's type, so changing a
            // field's type changes the size on the wire.
            writer.Write(data.forceX);
            writer.Write(data.forceY);
            writer.Write(data.forceZ);
        }

        public void Write(in BinaryWriter writer)
        {
            Write(writer, data);
        }
    }
}
