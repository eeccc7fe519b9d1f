/*
 * Encodes a gravity compensation payload as the flag, then the scale factor, in the order the
 * matching reader expects.
 */
using System.IO;
using Valvalix.HardwareAPI.Runtime;
using Valvalix.HardwareAPI.Protocol;

namespace Valvalix.HardwareAPI.Runtime.Generated
{
    public class GravityCompensationPayloadWriter : IMessageWriter<GravityCompensationPayload>, IMessageWriter
    {
        public GravityCompensationPayload data { get; set; }

        public void Write(in BinaryWriter writer, in GravityCompensationPayload data)
        {
            // The bool is written as one byte, 1 for true or 0 for false.
            writer.Write(data.enabled);
            writer.Write(data.gravityScaleFactor);
        }

        public void Write(in BinaryWriter writer)
        {
            Write(writer, data);
        }
    }
}
