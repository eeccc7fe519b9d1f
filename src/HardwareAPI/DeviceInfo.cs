using System;

namespace Valvalix.HardwareAPI
{
    /// <summary>
    /// What a device says of itself when woken: its 16-bit id, model, hardware and firmware versions.
    /// </summary>
    [Serializable]
    public struct DeviceInfo
    {
        public ushort id;
        public byte modelNumber;
        public byte hardwareVersion;
        public byte firmwareVersion;
    }

    /// <summary>
    /// The device's full identifier and its firmware version identifier.
    /// </summary>
    [Serializable]
    public struct ExtendedDeviceInfo
    {
        public Guid deviceId;
        public Guid firmwareVersionId;
    }
}
