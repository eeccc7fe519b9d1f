/*
 * Encodes an end effector position request as X, Y and Z, with no header or length.
 */
using System.IO;
using Valvalix.HardwareAPI.Runtime;
using Valvalix.HardwareAPI.Protocol;

namespace Valvalix.HardwareAPI.Runtime.Generated
{
    public class EndEffectorPositionRequestWriter : IMessageWriter<EndEffectorPositionRequest>, IMessageWriter
    {
        public EndEffectorPositionRequest data { get; set; }

        public void Write(in BinaryWriter writer, in EndEffectorPositionRequest data)
        {
            writer.Write(data.positionX);
            writer.Write(data.positionY);
            writer.Write(data.positionZ);
        }

        /// <summary>
        /// Serializes the current data property; until data is set, that is the type's default
        /// value.
        /// </summary>
        public void Write(in BinaryWriter writer)
        {
            Write(writer, data);
        }
    }
}
