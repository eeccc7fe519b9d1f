/*
 * Decodes a device info response, 21 bytes in all: a 16-bit id, one byte each for model, hardware
 * and firmware version, then a 16-byte Guid.
 */
using System;
using System.IO;
using Valvalix.HardwareAPI.Runtime;
using Valvalix.HardwareAPI.Protocol;

namespace Valvalix.HardwareAPI.Runtime.Generated
{
    public class DeviceInfoResponseReader : IMessageReader<DeviceInfoResponse>, IMessageReader
    {
        DeviceInfoResponse m_Data;
        public DeviceInfoResponse data { get => m_Data; }

        public void Read(in BinaryReader reader, out DeviceInfoResponse data)
        {
            data.deviceId = reader.ReadUInt16();
            data.deviceModelNumber = reader.ReadByte();
            data.deviceHardwareVersion = reader.ReadByte();
            data.deviceFirmwareVersion = reader.ReadByte();
            // On a short stream ReadBytes returns under 16 bytes and the Guid constructor throws.
            data.deviceIdExt = new Guid(reader.ReadBytes(16));
        }

        public void Read(in BinaryReader reader)
        {
            Read(reader, out m_Data);
        }
    }
}
