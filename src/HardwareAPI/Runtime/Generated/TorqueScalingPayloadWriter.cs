/*
 * Encodes a torque scaling payload as one byte, the flag that the matching reader decodes.
 */
using System.IO;
using Valvalix.HardwareAPI.Runtime;
using Valvalix.HardwareAPI.Protocol;

namespace Valvalix.HardwareAPI.Runtime.Generated
{
    public class TorqueScalingPayloadWriter : IMessageWriter<TorqueScalingPayload>, IMessageWriter
    {
        public TorqueScalingPayload data { get; set; }

        public void Write(in BinaryWriter writer, in TorqueScalingPayload data)
        {
            // Writes 1 for true and 0 for false.
            writer.Write(data.enabled);
        }

        public void Write(in BinaryWriter writer)
        {
            Write(writer, data);
        }
    }
}
