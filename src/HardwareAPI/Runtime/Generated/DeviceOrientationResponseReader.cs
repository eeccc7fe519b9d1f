/*
 * Decodes a device orientation response as four little-endian 32-bit floats (16 bytes), read in X,
 * Y, Z, W order.
 */
using System.IO;
using Valvalix.HardwareAPI.Runtime;
using Valvalix.HardwareAPI.Protocol;

namespace Valvalix.HardwareAPI.Runtime.Generated
{
    public class DeviceOrientationResponseReader : IMessageReader<DeviceOrientationResponse>, IMessageReader
    {
        DeviceOrientationResponse m_Data;
        public DeviceOrientationResponse data { get => m_Data; }

        public void Read(in BinaryReader reader, out DeviceOrientationResponse data)
        {
            // The field order must match the sender; reordering these reads would silently swap
            // orientation components.
            data.orientationX = reader.ReadSingle();
            data.orientationY = reader.ReadSingle();
            data.orientationZ = reader.ReadSingle();
            data.orientationW = reader.ReadSingle();
        }

        public void Read(in BinaryReader reader)
        {
            Read(reader, out m_Data);
        }
    }
}
