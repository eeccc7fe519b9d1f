/*
 * Encodes a handle error request whose whole payload is the device id.
 */
using System.IO;
using Valvalix.HardwareAPI.Runtime;
using Valvalix.HardwareAPI.Protocol;

namespace Valvalix.HardwareAPI.Runtime.Generated
{
    public class HandleErrorRequestWriter : IMessageWriter<HandleErrorRequest>, IMessageWriter
    {
        public HandleErrorRequest data { get; set; }

        public void Write(in BinaryWriter writer, in HandleErrorRequest data)
        {
            // The width on the wire follows the type of the deviceId field.
            writer.Write(data.deviceId);
        }

        public void Write(in BinaryWriter writer)
        {
            Write(writer, data);
        }
    }
}
