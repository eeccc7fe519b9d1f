namespace Valvalix.HardwareAPI.Protocol
{
    /// <summary>
    /// The messages of the hardware API, each valued by the header code it travels under.
    /// Requests and their responses may share a code.
    /// </summary>
    public enum HardwareAPIMessageType : byte
    {
        GetDeviceInfoResponse = 0x0B,
        GetDeviceOrientationResponse = 0x0C,
        GetDeviceIdExtResponse = 0xD1,
        GetFirmwareVersionExtResponse = 0xD2,
        SaveConfigResponse = 0xE0,
        GetGravityCompensationResponse = 0xE1,
        EnableGravityCompensationRequest = 0xE1,
        GetTorqueScalingResponse = 0xE2,
        EnableTorqueScalingRequest = 0xE2,
        GetDeviceHandednessResponse = 0xE3,
        SetDeviceHandednessRequest = 0xE3,
        GetDeviceTemperatureResponse = 0xAA,
        GetMotorCurrentsResponse = 0xAB,
        GetDevicePowerStatusResponse = 0xAC,
        SetJointTorquesRequest = 0x1A,
        GetJointStatesResponse = 0x1B,
        SetJointAnglesRequest = 0x1C,
        SetEndEffectorForceRequest = 0x2A,
        GetEndEffectorStateResponse = 0x2B,
        SetEndEffectorPositionRequest = 0x2C,
        GetHandleInfoResponse = 0xD0,
        HandleStatusMessage = 0xDA,
        HandleStateMessage = 0xDB,
        GetHandleErrorRequest = 0xDF,
        GetHandleErrorResponse = 0xDF,
    }
}
