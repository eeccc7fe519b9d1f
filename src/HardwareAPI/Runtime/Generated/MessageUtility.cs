/*
 * Builds lookup tables that map a message type byte to the object that decodes or encodes that
 * message's payload. Callers index the reader table with an incoming type byte and the writer
 * table with an outgoing one. Slots with no registered message stay null. The buffered flag
 * changes only the handle status reader and the handle state writer; every other entry is the same
 * either way. Each call creates new instances, so separate tables share no reader state.
 */
using Valvalix.HardwareAPI.Runtime;
using Valvalix.HardwareAPI.Runtime.Generated;
using Valvalix.HardwareAPI.Protocol;

namespace Valvalix.HardwareAPI.Runtime.Generated
{
    public static class MessageUtility
    {
        /// <summary>
        /// Each reader keeps its last decoded message, so a table holds state and its readers are
        /// reused from one message to the next.
        /// </summary>
        public static IMessageReader[] InitializeMessageReaderTable(bool buffered = false)
        {
            // The 255 slots cover indices 0 to 254, and each message type is cast to byte to index
            // them.
            IMessageReader[] readerTable = new IMessageReader[255];
            readerTable[(byte)Protocol.HardwareAPIMessageType.GetDeviceInfoResponse] = new DeviceInfoResponseReader();
            readerTable[(byte)Protocol.HardwareAPIMessageType.GetDeviceIdExtResponse] = new DeviceIdExtResponseReader();
            readerTable[(byte)Protocol.HardwareAPIMessageType.GetFirmwareVersionExtResponse] = new FirmwareVersionExtResponseReader();
            readerTable[(byte)Protocol.HardwareAPIMessageType.SaveConfigResponse] = new SaveConfigResponseReader();
            // The same payload type can appear in both tables; for example, gravity compensation
            // is read for the Get response and written for the Enable request.
            readerTable[(byte)Protocol.HardwareAPIMessageType.GetGravityCompensationResponse] = new GravityCompensationPayloadReader();
            readerTable[(byte)Protocol.HardwareAPIMessageType.GetTorqueScalingResponse] = new TorqueScalingPayloadReader();
            readerTable[(byte)Protocol.HardwareAPIMessageType.GetDeviceHandednessResponse] = new DeviceHandednessPayloadReader();
            readerTable[(byte)Protocol.HardwareAPIMessageType.GetHandleInfoResponse] = new HandleInfoResponseReader();
            readerTable[(byte)Protocol.HardwareAPIMessageType.GetDeviceOrientationResponse] = new DeviceOrientationResponseReader();
            readerTable[(byte)Protocol.HardwareAPIMessageType.GetDevicePowerStatusResponse] = new DevicePowerResponseReader();
            readerTable[(byte)Protocol.HardwareAPIMessageType.GetDeviceTemperatureResponse] = new DeviceTemperatureResponseReader();
            readerTable[(byte)Protocol.HardwareAPIMessageType.GetMotorCurrentsResponse] = new MotorCurrentsResponseReader();
            readerTable[(byte)Protocol.HardwareAPIMessageType.GetJointStatesResponse] = new JointStatesResponseReader();
            readerTable[(byte)Protocol.HardwareAPIMessageType.GetEndEffectorStateResponse] = new EndEffectorStateResponseReader();
            readerTable[(byte)Protocol.HardwareAPIMessageType.GetHandleErrorResponse] = new HandleErrorResponseReader();
            // The buffered reader puts user data into a caller-supplied array; the plain reader
            // allocates a new array for each message.
            readerTable[(byte)Protocol.HardwareAPIMessageType.HandleStatusMessage] = buffered ? new BufferedHandleStatusMessageReader() : new HandleStatusMessageReader();
            return readerTable;
        }

        public static IMessageWriter[] InitializeMessageWriterTable(bool buffered = false)
        {
            IMessageWriter[] writerTable = new IMessageWriter[255];
            writerTable[(byte)Protocol.HardwareAPIMessageType.EnableGravityCompensationRequest] = new GravityCompensationPayloadWriter();
            writerTable[(byte)Protocol.HardwareAPIMessageType.EnableTorqueScalingRequest] = new TorqueScalingPayloadWriter();
            writerTable[(byte)Protocol.HardwareAPIMessageType.SetDeviceHandednessRequest] = new DeviceHandednessPayloadWriter();
            writerTable[(byte)Protocol.HardwareAPIMessageType.SetJointTorquesRequest] = new JointTorquesRequestWriter();
            writerTable[(byte)Protocol.HardwareAPIMessageType.SetJointAnglesRequest] = new JointAnglesRequestWriter();
            writerTable[(byte)Protocol.HardwareAPIMessageType.SetEndEffectorForceRequest] = new EndEffectorForceRequestWriter();
            writerTable[(byte)Protocol.HardwareAPIMessageType.SetEndEffectorPositionRequest] = new EndEffectorPositionRequestWriter();
            writerTable[(byte)Protocol.HardwareAPIMessageType.GetHandleErrorRequest] = new HandleErrorRequestWriter();
            // The buffered writer sends a slice of an array; the plain writer sends the whole
            // userData array.
            writerTable[(byte)Protocol.HardwareAPIMessageType.HandleStateMessage] = buffered ? new BufferedHandleStateMessageWriter() : new HandleStateMessageWriter();
            return writerTable;
        }
    }
}
