namespace Valvalix.HardwareAPI.Runtime.Generated
{
    using System.IO;
    using Valvalix.HardwareAPI.Runtime;

    /// <summary>
    /// Each request writes and sends a frame, then blocks for one reply of fixed length, so
    /// requests must not overlap on one bus.
    /// </summary>
    public class Inverse3MessageBus : MessageBus
    {
        /// <summary>
        /// All writers and readers are built once in the constructor and reused by every request.
        /// </summary>
        private GravityCompensationPayloadWriter m_GravityCompensationPayloadWriter = null;
        private TorqueScalingPayloadWriter m_TorqueScalingPayloadWriter = null;
        private DeviceHandednessPayloadWriter m_DeviceHandednessPayloadWriter = null;
        private JointTorquesRequestWriter m_JointTorquesRequestWriter = null;
        private JointAnglesRequestWriter m_JointAnglesRequestWriter = null;
        private EndEffectorForceRequestWriter m_EndEffectorForceRequestWriter = null;
        private EndEffectorPositionRequestWriter m_EndEffectorPositionRequestWriter = null;
        private DeviceInfoResponseReader m_DeviceInfoResponseReader = null;
        private DeviceIdExtResponseReader m_DeviceIdExtResponseReader = null;
        private FirmwareVersionExtResponseReader m_FirmwareVersionExtResponseReader = null;
        private SaveConfigResponseReader m_SaveConfigResponseReader = null;
        private GravityCompensationPayloadReader m_GravityCompensationPayloadReader = null;
        private TorqueScalingPayloadReader m_TorqueScalingPayloadReader = null;
        private DeviceHandednessPayloadReader m_DeviceHandednessPayloadReader = null;
        private DeviceOrientationResponseReader m_DeviceOrientationResponseReader = null;
        private DevicePowerResponseReader m_DevicePowerResponseReader = null;
        private DeviceTemperatureResponseReader m_DeviceTemperatureResponseReader = null;
        private MotorCurrentsResponseReader m_MotorCurrentsResponseReader = null;
        private JointStatesResponseReader m_JointStatesResponseReader = null;
        private EndEffectorStateResponseReader m_EndEffectorStateResponseReader = null;

        /// <summary>
        /// Inverse3 message bus.
        /// </summary>
        /// <param name="stream">Bidirectional data stream</param>
        public Inverse3MessageBus(Stream stream)
            : base(stream, 1024)
        {
            m_GravityCompensationPayloadWriter = new GravityCompensationPayloadWriter();
            m_TorqueScalingPayloadWriter = new TorqueScalingPayloadWriter();
            m_DeviceHandednessPayloadWriter = new DeviceHandednessPayloadWriter();
            m_JointTorquesRequestWriter = new JointTorquesRequestWriter();
            m_JointAnglesRequestWriter = new JointAnglesRequestWriter();
            m_EndEffectorForceRequestWriter = new EndEffectorForceRequestWriter();
            m_EndEffectorPositionRequestWriter = new EndEffectorPositionRequestWriter();
            m_DeviceInfoResponseReader = new DeviceInfoResponseReader();
            m_DeviceIdExtResponseReader = new DeviceIdExtResponseReader();
            m_FirmwareVersionExtResponseReader = new FirmwareVersionExtResponseReader();
            m_SaveConfigResponseReader = new SaveConfigResponseReader();
            m_GravityCompensationPayloadReader = new GravityCompensationPayloadReader();
            m_TorqueScalingPayloadReader = new TorqueScalingPayloadReader();
            m_DeviceHandednessPayloadReader = new DeviceHandednessPayloadReader();
            m_DeviceOrientationResponseReader = new DeviceOrientationResponseReader();
            m_DevicePowerResponseReader = new DevicePowerResponseReader();
            m_DeviceTemperatureResponseReader = new DeviceTemperatureResponseReader();
            m_MotorCurrentsResponseReader = new MotorCurrentsResponseReader();
            m_JointStatesResponseReader = new JointStatesResponseReader();
            m_EndEffectorStateResponseReader = new EndEffectorStateResponseReader();
        }

        private void WriteHeader(byte code)
        {
            WriteHeaderByte(ref code);
        }

        /// <summary>
        /// The index is the byte offset of the header in the reply: 0 for a one-byte header, and 0
        /// then 1 for a two-byte layer header.
        /// </summary>
        private void ReceiveHeader(int index, byte expectedCode)
        {
            byte receivedCode = ReceiveHeaderByte(ref index);
            CheckHeaderCode(ref receivedCode, ref expectedCode);
        }

        /// <summary>
        /// Data starts just after the headers and must have exactly the expected length, or
        /// CheckMessageLengthFixed rejects the reply.
        /// </summary>
        private int ReceiveData(int index, int expectedLength)
        {
            int dataLength = ReceiveDataBytes(ref index);
            CheckMessageLengthFixed(dataLength, expectedLength);
            return dataLength;
        }

        /// <summary>
        /// Sends the device wakeup request, must be performed on [BOOT] layer.
        /// </summary>
        /// <returns>Response as received from [BOOT] layer</returns>
        public DeviceInfoResponse DeviceWakeupRequest()
        {
            // Each 0x0A request is answered by 0x0B with a 21-byte payload.
            WriteHeader(0x0A);
            Send();
            ReceiveHeader(0, 0x0B);
            // Offset 1 follows the single header byte.
            int dataLength = ReceiveData(1, 21);
            return Read<DeviceInfoResponse, DeviceInfoResponseReader>(ref dataLength, ref m_DeviceInfoResponseReader);
        }

        /// <summary>
        /// Sends the device ID request, must be performed on [EXTENSION] layer.
        /// </summary>
        /// <returns>Response as received from [EXTENSION] layer</returns>
        public DeviceIdExtResponse DeviceIdExtRequest()
        {
            // 0x0D prefixes the extension layer and is echoed in the reply before the sub-code
            // 0xD1.
            WriteHeader(0x0D);
            WriteHeader(0xD1);
            Send();
            ReceiveHeader(0, 0x0D);
            ReceiveHeader(1, 0xD1);
            // Offset 2 follows the two header bytes, and the payload is 17 bytes.
            int dataLength = ReceiveData(2, 17);
            return Read<DeviceIdExtResponse, DeviceIdExtResponseReader>(ref dataLength, ref m_DeviceIdExtResponseReader);
        }

        /// <summary>
        /// Sends the firmware version request, must be performed on [EXTENSION] layer.
        /// </summary>
        /// <returns>Response as received from [EXTENSION] layer</returns>
        public FirmwareVersionExtResponse FirmwareVersionExtRequest()
        {
            WriteHeader(0x0D);
            WriteHeader(0xD2);
            Send();
            ReceiveHeader(0, 0x0D);
            ReceiveHeader(1, 0xD2);
            int dataLength = ReceiveData(2, 17);
            return Read<FirmwareVersionExtResponse, FirmwareVersionExtResponseReader>(ref dataLength, ref m_FirmwareVersionExtResponseReader);
        }

        /// <summary>
        /// Sends the save config request, must be performed on [COMMON] layer.
        /// </summary>
        /// <returns>Response as received from [COMMON] layer</returns>
        public SaveConfigResponse SaveConfigRequest()
        {
            // 0x0E prefixes the common layer; the reply echoes 0x0E and 0xE0, then one data byte.
            WriteHeader(0x0E);
            WriteHeader(0xE0);
            Send();
            ReceiveHeader(0, 0x0E);
            ReceiveHeader(1, 0xE0);
            int dataLength = ReceiveData(2, 1);
            return Read<SaveConfigResponse, SaveConfigResponseReader>(ref dataLength, ref m_SaveConfigResponseReader);
        }

        /// <summary>
        /// Gets the gravity compensation request, must be performed on [COMMON] layer.
        /// </summary>
        /// <returns>Response as received from [COMMON] layer</returns>
        public GravityCompensationPayload GetGravityCompensationRequest()
        {
            WriteHeader(0x0E);
            WriteHeader(0xE1);
            // The third byte selects get (0x00) or set (0x01), and the reply does not echo it.
            WriteHeader(0x00);
            // A get still sends a zero-filled payload of the size a set would send, here 5 bytes.
            Write(5, 0);
            Send();
            ReceiveHeader(0, 0x0E);
            ReceiveHeader(1, 0xE1);
            // Get and set both return the current 5-byte payload.
            int dataLength = ReceiveData(2, 5);
            return Read<GravityCompensationPayload, GravityCompensationPayloadReader>(ref dataLength, ref m_GravityCompensationPayloadReader);
        }

        /// <summary>
        /// Sets the gravity compensation request, must be performed on [COMMON] layer.
        /// </summary>
        /// <param name="requestData">Payload of type `GravityCompensationPayload` to be sent to [COMMON] layer</param>
        /// <returns>Response as received from [COMMON] layer</returns>
        public GravityCompensationPayload SetGravityCompensationRequest(GravityCompensationPayload requestData)
        {
            WriteHeader(0x0E);
            WriteHeader(0xE1);
            // 0x01 marks a set; the writer appends the new value in place of the zero filler.
            WriteHeader(0x01);
            Write(ref m_GravityCompensationPayloadWriter, ref requestData);
            Send();
            ReceiveHeader(0, 0x0E);
            ReceiveHeader(1, 0xE1);
            int dataLength = ReceiveData(2, 5);
            return Read<GravityCompensationPayload, GravityCompensationPayloadReader>(ref dataLength, ref m_GravityCompensationPayloadReader);
        }

        /// <summary>
        /// Gets the torque scaling request, must be performed on [COMMON] layer.
        /// </summary>
        /// <returns>Response as received from [COMMON] layer</returns>
        public TorqueScalingPayload GetTorqueScalingRequest()
        {
            WriteHeader(0x0E);
            WriteHeader(0xE2);
            WriteHeader(0x00);
            // A get sends one zero byte of filler to match the one-byte payload.
            Write(1, 0);
            Send();
            ReceiveHeader(0, 0x0E);
            ReceiveHeader(1, 0xE2);
            int dataLength = ReceiveData(2, 1);
            return Read<TorqueScalingPayload, TorqueScalingPayloadReader>(ref dataLength, ref m_TorqueScalingPayloadReader);
        }

        /// <summary>
        /// Sets the torque scaling request, must be performed on [COMMON] layer.
        /// </summary>
        /// <param name="requestData">Payload of type `TorqueScalingPayload` to be sent to [COMMON] layer</param>
        /// <returns>Response as received from [COMMON] layer</returns>
        public TorqueScalingPayload SetTorqueScalingRequest(TorqueScalingPayload requestData)
        {
            WriteHeader(0x0E);
            WriteHeader(0xE2);
            WriteHeader(0x01);
            Write(ref m_TorqueScalingPayloadWriter, ref requestData);
            Send();
            ReceiveHeader(0, 0x0E);
            ReceiveHeader(1, 0xE2);
            int dataLength = ReceiveData(2, 1);
            // The reply holds the value the device reports after the set, which may not equal
            // requestData.
            return Read<TorqueScalingPayload, TorqueScalingPayloadReader>(ref dataLength, ref m_TorqueScalingPayloadReader);
        }

        /// <summary>
        /// Gets the handedness request, must be performed on [COMMON] layer.
        /// </summary>
        /// <returns>Response as received from [COMMON] layer</returns>
        public DeviceHandednessPayload GetHandednessRequest()
        {
            WriteHeader(0x0E);
            WriteHeader(0xE3);
            WriteHeader(0x00);
            // A get sends one zero byte of filler to match the one-byte payload.
            Write(1, 0);
            Send();
            ReceiveHeader(0, 0x0E);
            ReceiveHeader(1, 0xE3);
            int dataLength = ReceiveData(2, 1);
            return Read<DeviceHandednessPayload, DeviceHandednessPayloadReader>(ref dataLength, ref m_DeviceHandednessPayloadReader);
        }

        /// <summary>
        /// Sets the handedness request, must be performed on [COMMON] layer.
        /// </summary>
        /// <param name="requestData">Payload of type `DeviceHandednessPayload` to be sent to [COMMON] layer</param>
        /// <returns>Response as received from [COMMON] layer</returns>
        public DeviceHandednessPayload SetHandednessRequest(DeviceHandednessPayload requestData)
        {
            WriteHeader(0x0E);
            WriteHeader(0xE3);
            WriteHeader(0x01);
            Write(ref m_DeviceHandednessPayloadWriter, ref requestData);
            Send();
            ReceiveHeader(0, 0x0E);
            ReceiveHeader(1, 0xE3);
            int dataLength = ReceiveData(2, 1);
            return Read<DeviceHandednessPayload, DeviceHandednessPayloadReader>(ref dataLength, ref m_DeviceHandednessPayloadReader);
        }

        /// <summary>
        /// Gets the device orientation request, must be performed on [POLLING] layer.
        /// </summary>
        /// <returns>Response as received from [POLLING] layer</returns>
        public DeviceOrientationResponse DeviceOrientationRequest()
        {
            // Polling requests have one header byte, and the reply echoes it.
            WriteHeader(0x0C);
            Send();
            ReceiveHeader(0, 0x0C);
            // The orientation reply carries 16 data bytes after the header.
            int dataLength = ReceiveData(1, 16);
            return Read<DeviceOrientationResponse, DeviceOrientationResponseReader>(ref dataLength, ref m_DeviceOrientationResponseReader);
        }

        /// <summary>
        /// Gets the device power request, must be performed on [POLLING] layer.
        /// </summary>
        /// <returns>Response as received from [POLLING] layer</returns>
        public DevicePowerResponse DevicePowerRequest()
        {
            WriteHeader(0xAC);
            Send();
            ReceiveHeader(0, 0xAC);
            // The power state reply is a single byte.
            int dataLength = ReceiveData(1, 1);
            return Read<DevicePowerResponse, DevicePowerResponseReader>(ref dataLength, ref m_DevicePowerResponseReader);
        }

        /// <summary>
        /// Gets the device temperature request, must be performed on [POLLING] layer.
        /// </summary>
        /// <returns>Response as received from [POLLING] layer</returns>
        public DeviceTemperatureResponse DeviceTemperatureRequest()
        {
            WriteHeader(0xAA);
            Send();
            ReceiveHeader(0, 0xAA);
            // The temperature reply is 4 bytes.
            int dataLength = ReceiveData(1, 4);
            return Read<DeviceTemperatureResponse, DeviceTemperatureResponseReader>(ref dataLength, ref m_DeviceTemperatureResponseReader);
        }

        /// <summary>
        /// Gets the motor currents request, must be performed on [POLLING] layer.
        /// </summary>
        /// <returns>Response as received from [POLLING] layer</returns>
        public MotorCurrentsResponse MotorCurrentsRequest()
        {
            WriteHeader(0xAB);
            Send();
            ReceiveHeader(0, 0xAB);
            // The motor currents reply is 12 bytes.
            int dataLength = ReceiveData(1, 12);
            return Read<MotorCurrentsResponse, MotorCurrentsResponseReader>(ref dataLength, ref m_MotorCurrentsResponseReader);
        }

        /// <summary>
        /// Sends the joint torques request, must be performed on [REAL-TIME] layer.
        /// </summary>
        /// <param name="requestData">Payload of type `JointTorquesRequest` to be sent to [REAL-TIME] layer</param>
        /// <returns>Response as received from [REAL-TIME] layer</returns>
        public JointStatesResponse JointTorquesRequest(JointTorquesRequest requestData)
        {
            WriteHeader(0x1A);
            Write(ref m_JointTorquesRequestWriter, ref requestData);
            Send();
            // The reply code differs from the request code: torque 0x1A and angle 0x1C commands
            // are both answered by 0x1B.
            ReceiveHeader(0, 0x1B);
            // The joint state reply is 24 bytes for both joint commands.
            int dataLength = ReceiveData(1, 24);
            return Read<JointStatesResponse, JointStatesResponseReader>(ref dataLength, ref m_JointStatesResponseReader);
        }

        /// <summary>
        /// Sends the joint angles request, must be performed on [REAL-TIME] layer.
        /// </summary>
        /// <param name="requestData">Payload of type `JointAnglesRequest` to be sent to [REAL-TIME] layer</param>
        /// <returns>Response as received from [REAL-TIME] layer</returns>
        public JointStatesResponse JointAnglesRequest(JointAnglesRequest requestData)
        {
            WriteHeader(0x1C);
            Write(ref m_JointAnglesRequestWriter, ref requestData);
            Send();
            // The angle command shares the 0x1B joint-state reply with the torque command.
            ReceiveHeader(0, 0x1B);
            int dataLength = ReceiveData(1, 24);
            return Read<JointStatesResponse, JointStatesResponseReader>(ref dataLength, ref m_JointStatesResponseReader);
        }

        /// <summary>
        /// Sends the end-effector force request, must be performed on [REAL-TIME] layer.
        /// </summary>
        /// <param name="requestData">Payload of type `EndEffectorForceRequest` to be sent to [REAL-TIME] layer</param>
        /// <returns>Response as received from [REAL-TIME] layer</returns>
        public EndEffectorStateResponse EndEffectorForceRequest(EndEffectorForceRequest requestData)
        {
            WriteHeader(0x2A);
            Write(ref m_EndEffectorForceRequestWriter, ref requestData);
            Send();
            // Force 0x2A and position 0x2C commands are both answered by 0x2B.
            ReceiveHeader(0, 0x2B);
            // The end-effector state reply is 24 bytes for both commands.
            int dataLength = ReceiveData(1, 24);
            return Read<EndEffectorStateResponse, EndEffectorStateResponseReader>(ref dataLength, ref m_EndEffectorStateResponseReader);
        }

        /// <summary>
        /// Sends the end-effector position request, must be performed on [REAL-TIME] layer.
        /// </summary>
        /// <param name="requestData">Payload of type `EndEffectorPositionRequest` to be sent to [REAL-TIME] layer</param>
        /// <returns>Response as received from [REAL-TIME] layer</returns>
        public EndEffectorStateResponse EndEffectorPositionRequest(EndEffectorPositionRequest requestData)
        {
            WriteHeader(0x2C);
            Write(ref m_EndEffectorPositionRequestWriter, ref requestData);
            Send();
            // The position command shares the 0x2B end-effector reply with the force command.
            ReceiveHeader(0, 0x2B);
            int dataLength = ReceiveData(1, 24);
            return Read<EndEffectorStateResponse, EndEffectorStateResponseReader>(ref dataLength, ref m_EndEffectorStateResponseReader);
        }
    }
}
