/*
 * Encodes a device handedness payload as a single byte; the parameterless Write sends whatever was
 * last assigned to data.
 */
using System.IO;
using Valvalix.HardwareAPI.Runtime;
using Valvalix.HardwareAPI.Protocol;

namespace Valvalix.HardwareAPI.Runtime.Generated
{
    public class DeviceHandednessPayloadWriter : IMessageWriter<DeviceHandednessPayload>, IMessageWriter
    {
        public DeviceHandednessPayload data { get; set; }

        public void Write(in BinaryWriter writer, in DeviceHandednessPayload data)
        {
            // Mirrors the reader's one-byte cast.
            writer.Write((byte)data.handedness);
        }

        public void Write(in BinaryWriter writer)
        {
            Write(writer, data);
        }
    }
}
