using System.IO;
using Valvalix.HardwareAPI.Runtime;
using Valvalix.HardwareAPI.Protocol;

namespace Valvalix.HardwareAPI.Runtime.Generated
{
    /// <summary>
    /// Writes the handle state as device id, a one-byte length and then the user data bytes.
    /// </summary>
    public class HandleStateMessageWriter : IMessageWriter<HandleStateMessage>, IMessageWriter
    {
        public HandleStateMessage data { get; set; }

        public void Write(in BinaryWriter writer, in HandleStateMessage data)
        {
            // The length goes out as a single byte, so user data longer than 255 bytes cannot be
            // sent; nothing is written for it.
            if (data.userData.Length > byte.MaxValue)
            {
                throw new System.ArgumentException($"User data of {data.userData.Length} bytes is longer than 255 bytes.", nameof(data));
            }
            writer.Write(data.deviceId);
            writer.Write((byte)data.userData.Length);
            writer.Write(data.userData);
        }

        public void Write(in BinaryWriter writer)
        {
            Write(writer, data);
        }
    }
}
