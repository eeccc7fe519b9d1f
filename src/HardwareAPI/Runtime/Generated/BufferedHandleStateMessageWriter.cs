/*
 * Serializes a handle state message as the device id, then the user data length, then that many
 * bytes from a slice of a caller-owned array.
 */
using System.IO;
using Valvalix.HardwareAPI.Runtime;
using Valvalix.HardwareAPI.Protocol;

namespace Valvalix.HardwareAPI.Runtime.Generated
{
    public class BufferedHandleStateMessageWriter : IMessageWriter<BufferedHandleStateMessage>, IMessageWriter
    {
        public BufferedHandleStateMessage data { get; set; }

        public void Write(in BinaryWriter writer, in BufferedHandleStateMessage data)
        {
            writer.Write(data.deviceId);
            writer.Write(data.userDataLength);
            // Only the slice that starts at userDataOffset is sent, not the whole array.
            writer.Write(data.userDataBuffer, data.userDataOffset, data.userDataLength);
        }

        public void Write(in BinaryWriter writer)
        {
            Write(writer, data);
        }
    }
}
