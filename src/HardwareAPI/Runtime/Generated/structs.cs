/*
 * Defines the byte header codes and the value-type payloads that HandleMessageBus exchanges with
 * the firmware. A send method writes a code, plus a payload struct through its writer class when
 * there is one, and the matching reader class rebuilds an incoming struct from the byte stream.
 * The bus keeps the latest struct of each kind in a nullable field that it resets to null before
 * every wait, so null means nothing has arrived yet. A reply may come under a different code than
 * the one its request was sent with.
 */
using System;
using Valvalix.HardwareAPI.Protocol;

namespace Valvalix.HardwareAPI.Runtime.Generated
{
    // HandleMessageBus Header Code Definitions
    public enum HeaderCode : byte
    {
        /// <summary>
        /// Each value fits in one byte, and no two are equal. HandleMessageBus.ReadMessage switches
        /// on these codes written in decimal, so 0xD1 appears there as 209 (13 × 16 + 1), 0xD0 as
        /// 208, 0xDA as 218 and 0xDF as 223. SendDeviceWakeupRequest writes this code, but it waits
        /// for a HandleInfoResponse, which ReadMessage reads under HANDLE_ID (0xD0), not under
        /// 0x0A.
        /// </summary>
        DEVICE_WAKEUP                              = 0x0A,
        DEVICE_ID                                  = 0x0B,
        DEVICE_ORIENTATION                         = 0x0C,
        DEVICE_INFO_EXT                            = 0x0D,
        DEVICE_INFO_EXT__DEVICE_ID                 = 0xD1,
        DEVICE_INFO_EXT__FIRMWARE_VERSION          = 0xD2,
        DEVICE_CONFIG                              = 0x0E,
        DEVICE_CONFIG__SAVE                        = 0xE0,
        DEVICE_CONFIG__GRAVITY_COMPENSATION        = 0xE1,
        DEVICE_CONFIG__TORQUE_SCALING              = 0xE2,
        DEVICE_CONFIG__HANDEDNESS                  = 0xE3,
        /// <summary>
        /// At 0x00 this is the value that default(HeaderCode) produces, so a HeaderCode that was
        /// never assigned reads as DEVICE_CONFIG__GET.
        /// </summary>
        DEVICE_CONFIG__GET                         = 0x00,
        DEVICE_CONFIG__SET                         = 0x01,
        STATUS_QUERY_POWER                         = 0xAC,
        STATUS_QUERY_TEMPERATURE                   = 0xAA,
        STATUS_QUERY_MOTOR_CURRENTS                = 0xAB,
        JOINT_TORQUES                              = 0x1A,
        JOINT_ANGLES                               = 0x1C,
        JOINT_STATES                               = 0x1B,
        END_EFFECTOR_FORCE                         = 0x2A,
        END_EFFECTOR_POSITION                      = 0x2C,
        END_EFFECTOR_STATE                         = 0x2B,
        HANDLE_ID                                  = 0xD0,
        /// <summary>
        /// SendHandleStateMessage writes this code and returns without waiting for any reply.
        /// </summary>
        HANDLE_STATE                               = 0xDB,
        /// <summary>
        /// Only ever read, never written. ReceiveHandleStatusMessage waits for it without sending
        /// anything first.
        /// </summary>
        HANDLE_STATUS                              = 0xDA,
        /// <summary>
        /// Used in both directions: SendHandleErrorRequest writes its request under this code and
        /// reads the reply under the same code.
        /// </summary>
        HANDLE_ERROR                               = 0xDF,
    }

    [Serializable]
    public struct DeviceInfoResponse
    {
        public ushort deviceId;
        public byte deviceModelNumber;
        public byte deviceHardwareVersion;
        public byte deviceFirmwareVersion;
        /// <summary>
        /// A Guid occupies 16 bytes, so this struct carries an extended id next to the two-byte
        /// ushort deviceId.
        /// </summary>
        public Guid deviceIdExt;
    }

    [Serializable]
    public struct DeviceIdExtResponse
    {
        /// <summary>
        /// SendDeviceIdExtRequest returns this struct after writing 0xD1 and reading the reply
        /// under 209.
        /// </summary>
        public Guid deviceId;
    }

    [Serializable]
    public struct FirmwareVersionExtResponse
    {
        public Guid firmwareVersionId;
    }

    [Serializable]
    public struct SaveConfigResponse
    {
        public byte parametersUpdated;
    }

    [Serializable]
    public struct DeviceHandednessPayload
    {
        public Handedness handedness;
    }

    [Serializable]
    public struct GravityCompensationPayload
    {
        public bool enabled;
        public float gravityScaleFactor;
    }

    [Serializable]
    public struct TorqueScalingPayload
    {
        public bool enabled;
    }

    [Serializable]
    public struct DeviceTemperatureResponse
    {
        public float temperature;
    }

    [Serializable]
    public struct DeviceOrientationResponse
    {
        public float orientationX;
        public float orientationY;
        public float orientationZ;
        public float orientationW;
    }

    [Serializable]
    public struct DevicePowerResponse
    {
        public byte powerStatus;
    }

    [Serializable]
    public struct MotorCurrentsResponse
    {
        public float motor1Current;
        public float motor2Current;
        public float motor3Current;
    }

    [Serializable]
    public struct JointTorquesRequest
    {
        public float motor1Torque;
        public float motor2Torque;
        public float motor3Torque;
    }

    [Serializable]
    public struct JointAnglesRequest
    {
        public float motor1Angle;
        public float motor2Angle;
        public float motor3Angle;
    }

    [Serializable]
    public struct JointStatesResponse
    {
        public float encoder1Angle;
        public float encoder2Angle;
        public float encoder3Angle;
        public float encoder1Velocity;
        public float encoder2Velocity;
        public float encoder3Velocity;
    }

    [Serializable]
    public struct EndEffectorForceRequest
    {
        public float forceX;
        public float forceY;
        public float forceZ;
    }

    [Serializable]
    public struct EndEffectorPositionRequest
    {
        public float positionX;
        public float positionY;
        public float positionZ;
    }

    [Serializable]
    public struct EndEffectorStateResponse
    {
        public float positionX;
        public float positionY;
        public float positionZ;
        public float velocityX;
        public float velocityY;
        public float velocityZ;
    }

    [Serializable]
    public struct HandleInfoResponse
    {
        /// <summary>
        /// Reply to DEVICE_WAKEUP. It repeats the id, model, hardware and firmware fields of
        /// DeviceInfoResponse, adds this leading byte and has no Guid.
        /// </summary>
        public byte toolDataRemaining;
        public ushort deviceId;
        public byte deviceModelNumber;
        public byte deviceHardwareVersion;
        public byte deviceFirmwareVersion;
    }

    [Serializable]
    public struct HandleStateMessage
    {
        public ushort deviceId;
        /// <summary>
        /// Arrays are reference types, so copying this struct copies only the reference. All copies
        /// share one array, and a change made through any copy shows in the others.
        /// </summary>
        public byte[] userData;
    }

    [Serializable]
    public struct BufferedHandleStateMessage
    {
        public ushort deviceId;
        public byte[] userDataBuffer;
        public int userDataOffset;
        /// <summary>
        /// Being a byte, this length can hold at most 255, even though the offset is an int.
        /// </summary>
        public byte userDataLength;
    }

    [Serializable]
    public struct HandleStatusMessage
    {
        public ushort deviceId;
        public byte errorFlag;
        public byte hallEffectSensorLevel;
        public float orientationX;
        public float orientationY;
        public float orientationZ;
        public float orientationW;
        /// <summary>
        /// Copies of this struct share one userData array, just as HandleStateMessage copies do.
        /// </summary>
        public byte[] userData;
    }

    [Serializable]
    public struct BufferedHandleStatusMessage
    {
        public ushort deviceId;
        public byte errorFlag;
        public byte hallEffectSensorLevel;
        public float orientationX;
        public float orientationY;
        public float orientationZ;
        public float orientationW;
        public byte[] userDataBuffer;
        public int userDataOffset;
        public byte userDataLength;
    }

    [Serializable]
    public struct HandleErrorRequest
    {
        /// <summary>
        /// SendHandleErrorRequest writes this struct with HandleErrorRequestWriter under 0xDF, then
        /// blocks until a HandleErrorResponse arrives.
        /// </summary>
        public ushort deviceId;
    }

    [Serializable]
    public struct HandleErrorResponse
    {
        public ushort deviceId;
        public byte errorCode;
    }
}
