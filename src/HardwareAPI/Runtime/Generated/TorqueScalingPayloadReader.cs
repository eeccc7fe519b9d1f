/*
 * Decodes a torque scaling payload, a single byte flag.
 */
using System.IO;
using Valvalix.HardwareAPI.Runtime;
using Valvalix.HardwareAPI.Protocol;

namespace Valvalix.HardwareAPI.Runtime.Generated
{
    public class TorqueScalingPayloadReader : IMessageReader<TorqueScalingPayload>, IMessageReader
    {
        TorqueScalingPayload m_Data;
        public TorqueScalingPayload data { get => m_Data; }

        public void Read(in BinaryReader reader, out TorqueScalingPayload data)
        {
            // Any nonzero byte reads as true; only 0 reads as false.
            data.enabled = reader.ReadBoolean();
        }

        /// <summary>
        /// The result goes into m_Data for the data property.
        /// </summary>
        public void Read(in BinaryReader reader)
        {
            Read(reader, out m_Data);
        }
    }
}
